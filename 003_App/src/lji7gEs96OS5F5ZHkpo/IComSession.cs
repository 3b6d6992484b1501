using System;
using System.Runtime.InteropServices;

namespace lji7gEs96OS5F5ZHkpo
{
    /// <summary>IAudioRenderClient: get and release a render buffer.</summary>
    [ComImport, Guid("F294ACFC-3146-4483-A7BF-ADDCA7C260E2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComSession
    {
        int VHEzs8Ik1Z(int frames, out IntPtr buffer);
        int J9ZzJpY8uk(int frames, MZ1RVhRC61GvsTk4HBd.HandleKind flags);
    }
}
