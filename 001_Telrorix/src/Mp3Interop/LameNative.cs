using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Mp3Interop
{
  /// <summary>
  /// P/Invoke declarations for the libmp3lame MP3 encoder; every call takes the handle that
  /// lame_init returned.
  /// </summary>
  internal class LameNative
  {
    internal const string Library = "libmp3lame.so.0";
    [DllImport(Library, EntryPoint = "lame_init", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint lame_init();
    [DllImport(Library, EntryPoint = "lame_set_in_samplerate", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_set_in_samplerate(nint flags, int sampleRate);
    [DllImport(Library, EntryPoint = "lame_set_num_channels", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_set_num_channels(nint flags, int channels);
    [DllImport(Library, EntryPoint = "lame_set_brate", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_set_brate(nint flags, int kbps);
    /// <summary>
    /// 0 leaves out the Xing frame that would otherwise open the stream.
    /// </summary>
    [DllImport(Library, EntryPoint = "lame_set_bWriteVbrTag", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_set_bWriteVbrTag(nint flags, int write);
    [DllImport(Library, EntryPoint = "lame_init_params", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_init_params(nint flags);
    /// <summary>
    /// The sample count is per channel; returns the MP3 bytes written to output, negative on error.
    /// </summary>
    [DllImport(Library, EntryPoint = "lame_encode_buffer_interleaved", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_encode_buffer_interleaved(nint flags, byte[] pcm, int samplesPerChannel, byte[] output, int outputSize);
    /// <summary>
    /// One buffer a channel; for one channel the right buffer is not read. The interleaved call
    /// reads two channels whatever the count, so mono goes through this one.
    /// </summary>
    [DllImport(Library, EntryPoint = "lame_encode_buffer", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_encode_buffer(nint flags, byte[] left, byte[] right, int samplesPerChannel, byte[] output, int outputSize);
    [DllImport(Library, EntryPoint = "lame_encode_flush", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_encode_flush(nint flags, byte[] output, int outputSize);
    [DllImport(Library, EntryPoint = "lame_close", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int lame_close(nint flags);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LameNative()
    {
    }
  }
}
