using System;
using System.Runtime.InteropServices;

namespace Telrorix.MCapture.Engine.DShow.Core
{

    /// <summary>
    /// COM binding to the DirectShow stream-configuration interface identified by this GUID.
    /// Because it derives from IUnknown only, calls go through the native vtable by position, so
    /// the four methods must stay in this exact order and none may be added between them.
    /// PreserveSig keeps failures as returned HRESULT integers instead of exceptions, so every
    /// caller has to check the result itself.
    /// </summary>
    [ComImport,
    Guid("C6E13340-30AC-11d0-A18C-00A0C9118956"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAMStreamConfig
    {
        /// <summary>
        /// Sets the stream format for the capture pin.
        /// </summary>
        /// <param name="mediaType">An AmMediaType structure that defines the media type and format.</param>
        /// <returns>0 if successful, otherwise a COM error code.</returns>
        [PreserveSig]
        int SetFormat(
            [In, MarshalAs(UnmanagedType.LPStruct)] AmMediaType mediaType
            );

        /// <summary>
        /// Gets the stream format for the capture pin.
        /// </summary>
        /// <param name="mediaType">An AmMediaType structure that receives the media type and format.</param>
        /// <returns>0 if successful, otherwise a COM error code.</returns>
        [PreserveSig]
        int GetFormat(
            out AmMediaType mediaType
            );

        /// <summary>
        /// Retrieves the number and size of stream capabilities structures returned by the IAMStreamConfig::GetStreamCaps method.
        /// </summary>
        /// <param name="count">A pointer to a variable that receives the count.</param>
        /// <param name="size">A pointer to a variable that receives the size, in bytes, of the associated StreamConfigCaps structure.</param>
        /// <returns>0 if successful, otherwise a COM error code.</returns>
        [PreserveSig]
        int GetNumberOfCapabilities(
            out int count,
            out int size
            );

        /// <summary>
        /// Enumerates the capabilities of this filter.
        /// </summary>
        /// <param name="index">The index of the stream capability value. Obtain the valid range of values by calling GetNumberOfCapabilities</param>
        /// <param name="mediaType">An AmMediaType structure that receives the media type.</param>
        /// <param name="streamConfigCaps">A pointer to the StreamConfigCaps structure that receives a set of capabilities for the associated media type and format.</param>
        [PreserveSig]
        int GetStreamCaps(
            [In] int index,
            out AmMediaType mediaType,
            [In, MarshalAs(UnmanagedType.LPStruct)] StreamConfigCaps streamConfigCaps
            );
    }
}
