using System;
using System.Runtime.InteropServices;

namespace ComObjectWrapping
{
    /// <summary>IAudioRenderClient: get and release a render buffer.</summary>
    [ComImport, Guid("F294ACFC-3146-4483-A7BF-ADDCA7C260E2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComSession
    {
        int GetBuffer(int frames, out IntPtr buffer);
        /// <summary>
        /// The methods keep the COM vtable order, so reordering them breaks the calls.
        /// </summary>
        int ReleaseBuffer(int frames, NAudio.CoreAudioApi.AudioClientBufferFlags flags);
    }
}
