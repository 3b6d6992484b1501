/*
 * Holds five DirectShow device and filter category GUIDs as static read-only fields. The static
 * constructor sets all of them once, before any of them is first read, and nothing changes them
 * afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Guids
{
    [ComVisible(false)]
    internal static class InterfaceGuids
    {
        #region 类含有 static 字段。
        /// <summary>
        /// The DirectShow device and filter categories.
        /// </summary>
        static InterfaceGuids()
        {
            // The assignment order differs from the field declaration order; each field is
            // assigned exactly once, so the order has no effect on the values.
            VideoCompressorCategory = new Guid(0x33d9a760, 0x90c8, 0x11d0, 0xbd, 0x43, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            AudioInputDeviceCategory = new Guid(0x33d9a762, 0x90c8, 0x11d0, 0xbd, 0x43, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            AudioCompressorCategory = new Guid(0x33d9a761, 0x90c8, 0x11d0, 0xbd, 0x43, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            AudioRendererCategory = new Guid(0xe0f158e1, 0xcb04, 0x11d0, 0xbd, 0x4e, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            VideoInputDeviceCategory = new Guid(0x860bb310, 0x5d01, 0x11d0, 0xbd, 0x3b, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
        }
        internal static readonly Guid AudioInputDeviceCategory;
        internal static readonly Guid AudioRendererCategory;
        internal static readonly Guid VideoInputDeviceCategory;
        internal static readonly Guid VideoCompressorCategory;
        internal static readonly Guid AudioCompressorCategory;
        #endregion
    }
}
