/*
 * Carries an optional exception as event data, storing it as an object and casting it back when it
 * is read.
 */
using System;

namespace App.Events
{
    internal class ExceptionEventArgs : EventArgs
    {
        private readonly object exception;

        public ExceptionEventArgs(Exception e = null)
        {
            this.exception = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Exception GetException()
        {
            // The cast returns null when no exception was given.
            return this.exception as Exception;
        }
    }
}
