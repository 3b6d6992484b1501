using System;

namespace AudioSampleConversion
{
    /// <summary>Copies interleaved input into the per-channel buffers given as outputs (IntPtr[]).</summary>
    internal delegate void SampleWriter(IntPtr input, object outputs, int channels, int frames);
}
