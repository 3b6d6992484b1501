using System.Runtime.InteropServices;

namespace Telrorix.MPlayer.Engine.DShow.Core
{
    /// <summary>
    /// No methods are declared, so none can be called through this type.
    /// </summary>
    [ComImport, Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBaseFilter
    {
    }
}
