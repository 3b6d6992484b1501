using System;
using System.Runtime.InteropServices;

namespace ComInteropSampling
{
    /// <summary>IAudioMeterInformation's channel count and peak values.</summary>
    [ComImport, Guid("C02216F6-8C67-4B5B-9D00-D008E73E0064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComBufferAccess
    {
        /// <summary>
        /// The methods keep the COM vtable order, so reordering them breaks the calls.
        /// </summary>
        int GetPeakValue(out float peak);
        int GetMeteringChannelCount(out int count);
        int GetChannelsPeakValues(int count, IntPtr values);
    }
}
