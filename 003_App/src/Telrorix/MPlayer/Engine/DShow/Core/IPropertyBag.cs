using System;
using System.Runtime.InteropServices;

namespace Telrorix.MPlayer.Engine.DShow.Core
{
    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyBag
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT and does not throw. The methods keep the COM vtable
        /// order.
        /// </summary>
        [PreserveSig]
        int Read([MarshalAs(UnmanagedType.LPWStr)] string propertyName, ref object value, IntPtr errorLog);

        [PreserveSig]
        int Write([MarshalAs(UnmanagedType.LPWStr)] string propertyName, ref object value);
    }
}
