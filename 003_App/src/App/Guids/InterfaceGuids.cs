using System;
using System.Runtime.InteropServices;

namespace App.Guids
{
    [ComVisible(false)]
    internal static class InterfaceGuids
    {
        #region 类含有 static 字段。
        /// <summary>
        /// The field numbers do not follow the order in which the values are assigned here, so
        /// match the values by field name, not by position.
        /// </summary>
        static InterfaceGuids()
        {
            ComGuid4 = new Guid(0x33d9a760, 0x90c8, 0x11d0, 0xbd, 0x43, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            ComGuid1 = new Guid(0x33d9a762, 0x90c8, 0x11d0, 0xbd, 0x43, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            ComGuid5 = new Guid(0x33d9a761, 0x90c8, 0x11d0, 0xbd, 0x43, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            ComGuid2 = new Guid(0xe0f158e1, 0xcb04, 0x11d0, 0xbd, 0x4e, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
            ComGuid3 = new Guid(0x860bb310, 0x5d01, 0x11d0, 0xbd, 0x3b, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
        }
        /// <summary>
        /// Set once by the static constructor before first use and never changed.
        /// </summary>
        internal static readonly Guid ComGuid1;
        internal static readonly Guid ComGuid2;
        internal static readonly Guid ComGuid3;
        internal static readonly Guid ComGuid4;
        internal static readonly Guid ComGuid5;
        #endregion
    }
}
