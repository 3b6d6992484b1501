using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace App.Native
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Both return an HRESULT, which is negative on failure.
        /// </summary>
        [DllImport("ole32.dll")]
        internal static extern int CreateBindCtx(int reserved, out IBindCtx bindContext);

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        internal static extern int MkParseDisplayName(IBindCtx bindContext, string displayName, ref int eaten, out IMoniker moniker);
    }
}
