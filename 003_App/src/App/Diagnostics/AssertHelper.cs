/*
 * Runs setup hooks when the type and each instance are created, and turns a nonzero status code
 * into an exception.
 */
using System;
using App.Bootstrap;
using App.Embedded;

namespace App.Diagnostics
{
    partial class AssertHelper
    {
        static AssertHelper()
        {
            EmbeddedAssemblyLoader.EnsureInitialized();
        }

        public AssertHelper()
        {
            Bootstrapper.NoOp();
            InitializeInstance(this);
        }

        public static void ThrowIfNonZero(int code)
        {
            // The exception message carries only the code as decimal text.
            if (code != 0)
                throw new Exception(code.ToString());
        }
    }
}
