/*
 * Declares the native AAC encoder's cdecl entry points. Mp4BoxWriter calls them in a fixed order:
 * open with a sample rate and channel count, read the current configuration, write an edited copy
 * back, encode blocks of 16-bit PCM, and close. The handle that open returns is the first argument
 * of every later call, and a zero handle from open means failure.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace AacInterop
{
  internal class AacEncoderNative
  {
    [DllImport("OMFile3.dll", EntryPoint = "faacEncOpen", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint faacEncOpen(uint sampleRate, uint channels, ref uint inputSamples, ref uint maxOutputBytes);

    /// <summary>
    /// The configuration comes back by value, so edits to it reach the encoder only when the edited
    /// copy is passed to faacEncSetConfiguration.
    /// </summary>
    [DllImport("OMFile3.dll", EntryPoint = "faacEncGetCurrentConfiguration", CallingConvention = CallingConvention.Cdecl)]
    internal static extern Telrorix.MFile.faacEncConfiguration faacEncGetCurrentConfiguration(nint encoder);

    [DllImport("OMFile3.dll", EntryPoint = "faacEncSetConfiguration", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int faacEncSetConfiguration(nint encoder, Telrorix.MFile.faacEncConfiguration configuration);
    /// <summary>
    /// The result is the count of bytes written into output, or a negative error code; a call with
    /// zero samples asks for delayed output.
    /// </summary>
    [DllImport("OMFile3.dll", EntryPoint = "faacEncEncode", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int faacEncEncode(nint encoder, byte[] input, uint sampleCount, byte[] output, uint outputSize);
    [DllImport("OMFile3.dll", EntryPoint = "faacEncClose", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int faacEncClose(nint encoder);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AacEncoderNative()
    {
    }
  }
}
