/*
 * Owns one native session reference. GetBuffer and ReleaseBuffer forward to that session and turn
 * failing HRESULTs into exceptions through Marshal.ThrowExceptionForHR. Dispose releases the
 * reference and clears the field, so buffer calls must happen before it.
 */
using System;
using System.Runtime.InteropServices;

namespace ComObjectWrapping
{
    /// <summary>
    /// Wraps a native session object and releases it on dispose
    /// </summary>
    internal partial class ComObjectHandle : IDisposable
    {
        #region Variables
        private IComSession session;
        #endregion

        #region Constructor, Destructor
        internal ComObjectHandle(IComSession sessionFunctions)
        {
            ReportError();
            InitializeInstance(this);

            // After Dispose, the session field is null, so GetBuffer and ReleaseBuffer throw
            // NullReferenceException.
            session = sessionFunctions;
        }

        static ComObjectHandle()
        {
            InitializeModule();
        }
        #endregion

        #region Handle Methods
        public IntPtr GetBuffer(int frames)
        {
            // A failure HRESULT throws before buffer is returned, so a caller never receives a
            // pointer from a failed call.
            ThrowOnFailure(session.GetBuffer(frames, out IntPtr buffer));
            return buffer;
        }

        public void ReleaseBuffer(int frames, NAudio.CoreAudioApi.AudioClientBufferFlags flags)
        {
            // The HRESULT from CallReleaseBuffer is checked, so a failed release throws instead of being
            // ignored.
            ThrowOnFailure(CallReleaseBuffer(session, frames, flags));
        }
        #endregion

        #region Dispose Routines
        public void Dispose()
        {
            // The null check makes repeated Dispose calls harmless: a second call finds session
            // null and does nothing.
            if (session != null)
            {
                // ReleaseComObject decrements the runtime callable wrapper's reference count,
                // which every other managed holder of the same COM object shares.
                ReleaseComObject(session);
                session = null;
                SuppressFinalize(this);
            }
        }
        #endregion

        #region Helpers
        internal static void ReportError()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static void ThrowOnFailure(int hresult)
        {
            Marshal.ThrowExceptionForHR(hresult);
        }

        internal static int CallReleaseBuffer(object target, int frames, NAudio.CoreAudioApi.AudioClientBufferFlags flags)
        {
            // The cast throws InvalidCastException for a target that is not an IComSession, before
            // any native call is made.
            return ((IComSession)target).ReleaseBuffer(frames, flags);
        }

        internal static int ReleaseComObject(object target)
        {
            return Marshal.ReleaseComObject(target);
        }

        internal static void SuppressFinalize(object target)
        {
            GC.SuppressFinalize(target);
        }

        internal static void InitializeModule()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
        #endregion
    }
}
