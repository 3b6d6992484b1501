/*
 * Wraps an optional exception as event data and casts it back from an object field on read. The
 * static constructor makes sure embedded assemblies are initialized before any instance or static
 * member is used.
 */
using System;
using System.Windows.Forms;
using App.Bootstrap;
using App.Embedded;

namespace App.Events
{
    internal partial class ExceptionEventArgs : EventArgs
    {
        private readonly object exception;
        #region 构造器
        public ExceptionEventArgs(Exception e = null)
        {
            Initialize();
            // ShouldSkip returns false, so every instance is registered, and this happens before
            // the exception is stored.
            if (!ShouldSkip())
            {
                Register(this);
            }
            exception = e;
            return;
        }
        #endregion

        #region 属性

        /// <summary>
        /// Returns null when the instance was constructed without an exception.
        /// </summary>
        public Exception GetException()
        {
            return (Exception)exception;
        }

        #endregion

        static ExceptionEventArgs() {
            InitializeStatics();
        }
        internal static void Initialize() {
            Bootstrapper.NoOp();
            return;
        }
        internal static bool IsAvailable() {
            return true;
        }
        internal static bool ShouldSkip() {
            return false;
        }
        internal static void InitializeStatics() {
            EmbeddedAssemblyLoader.EnsureInitialized();
            return;
        }
    }
}
