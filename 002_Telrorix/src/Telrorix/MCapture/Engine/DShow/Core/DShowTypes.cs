using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Telrorix.MCapture.Engine.DShow.Core
{
    /// <summary>
    /// The DirectShow sample grabber's callback interface (qedit.h).
    /// </summary>
    [ComImport, Guid("0579154A-2B53-4994-B0D0-E773148EFF85"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISampleGrabberCB
    {
        [PreserveSig]
        int SampleCB(double SampleTime, IntPtr pSample);

        [PreserveSig]
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    /// <summary>
    /// The DirectShow media sample (strmif.h) that SampleCB is handed, up to GetPointer, its first
    /// method: the address of the sample's buffer.
    /// </summary>
    [ComImport, Guid("56A8689A-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IMediaSample
    {
        [PreserveSig]
        int GetPointer(out IntPtr ppBuffer);
    }

    /// <summary>
    /// AM_MEDIA_TYPE, as IAMStreamConfig passes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class AmMediaType
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }

    /// <summary>
    /// VIDEO_STREAM_CONFIG_CAPS, as IAMStreamConfig.GetStreamCaps fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class StreamConfigCaps
    {
        public Guid guid;
        public int VideoStandard;
        public Size InputSize;
        public Size MinCroppingSize;
        public Size MaxCroppingSize;
        public int CropGranularityX;
        public int CropGranularityY;
        public int CropAlignX;
        public int CropAlignY;
        public Size MinOutputSize;
        public Size MaxOutputSize;
        public int OutputGranularityX;
        public int OutputGranularityY;
        public int StretchTapsX;
        public int StretchTapsY;
        public int ShrinkTapsX;
        public int ShrinkTapsY;
        public long MinFrameInterval;
        public long MaxFrameInterval;
        public int MinBitsPerSecond;
        public int MaxBitsPerSecond;
    }

    internal static class Helpers
    {
        public static bool EqualSize(Size first, Size second)
        {
            return first.Width == second.Width && first.Height == second.Height;
        }
    }

    internal static class Constants
    {
        /// <summary>The capture size taken when none is given.</summary>
        public const int STD_CAPTURE_WIDTH = 640;
        public const int STD_CAPTURE_HEIGHT = 480;
    }
}
