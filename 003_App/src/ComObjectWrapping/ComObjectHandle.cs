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
        private object session;
        #endregion

        #region Constructor, Destructor
        internal ComObjectHandle(lji7gEs96OS5F5ZHkpo.IComSession sessionFunctions)
        {
            ReportError();
            mSRPOBCUs5JO8EDDeOF(this);

            // After Dispose, the session field is null, so GetInfo and SetProperty throw
            // NullReferenceException.
            session = sessionFunctions;
        }

        static ComObjectHandle()
        {
            InitializeModule();
        }
        #endregion

        #region Handle Methods
        public IntPtr GetInfo(int device)
        {
            // The pointer is returned as it is; this class never frees it.
            ThrowOnFailure(((lji7gEs96OS5F5ZHkpo.IComSession)session).VHEzs8Ik1Z(device, out IntPtr info));
            return info;
        }

        public void SetProperty(int device, MZ1RVhRC61GvsTk4HBd.HandleKind info)
        {
            // The HRESULT from GetProperty is checked, so a failed set throws instead of being
            // ignored.
            ThrowOnFailure(GetProperty(session, device, info));
        }
        #endregion

        #region Dispose Routines
        /// <summary>
        /// The null check and the cleared field make Dispose release the object only once; later
        /// calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (session != null)
            {
                ReleaseComObject(session);
                session = null;
                // Finalization is suppressed only after a real release has happened.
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

        internal static int GetProperty(object target, int device, MZ1RVhRC61GvsTk4HBd.HandleKind info)
        {
            return ((lji7gEs96OS5F5ZHkpo.IComSession)target).J9ZzJpY8uk(device, info);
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
