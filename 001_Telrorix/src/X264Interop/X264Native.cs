using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace X264Interop
{
  /// <summary>
  /// P/Invoke declarations for the libx264 H.264 encoder (build 164). The parameter block and the
  /// pictures are opaque native memory: the parameters are set by name through x264_param_parse.
  /// </summary>
  internal class X264Native
  {
    internal const string Library = "libx264.so.164";
    internal const int ParamSize = 1024;
    internal const int PictureSize = 240;
    internal const int CspI420 = 0x0002;
    // Offsets inside x264_param_t of the fields x264_param_parse has no name for.
    internal const int ParamWidth = 28;
    internal const int ParamHeight = 32;
    // Offsets inside x264_picture_t.
    internal const int PicturePts = 16;
    internal const int PictureStride = 48;
    internal const int PicturePlane = 64;

    [StructLayout(LayoutKind.Sequential)]
    internal struct x264_nal_t
    {
      public int i_ref_idc;
      public int i_type;
      public int b_long_startcode;
      public int i_first_mb;
      public int i_last_mb;
      public int i_payload;
      public nint p_payload;
      public int i_padding;
    }

    [DllImport(Library, EntryPoint = "x264_param_default_preset", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int x264_param_default_preset(nint param, string preset, string tune);
    [DllImport(Library, EntryPoint = "x264_param_parse", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int x264_param_parse(nint param, string name, string value);
    [DllImport(Library, EntryPoint = "x264_encoder_open_164", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint x264_encoder_open(nint param);
    /// <summary>
    /// Gives the SPS and PPS as Annex-B NAL units; the NAL array belongs to the encoder.
    /// </summary>
    [DllImport(Library, EntryPoint = "x264_encoder_headers", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int x264_encoder_headers(nint encoder, out nint nals, out int nalCount);
    /// <summary>
    /// A null input picture asks for a delayed frame. Returns the frame's size in bytes, 0 when no
    /// frame came out, negative on error.
    /// </summary>
    [DllImport(Library, EntryPoint = "x264_encoder_encode", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int x264_encoder_encode(nint encoder, out nint nals, out int nalCount, nint pictureIn, nint pictureOut);
    [DllImport(Library, EntryPoint = "x264_encoder_delayed_frames", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int x264_encoder_delayed_frames(nint encoder);
    [DllImport(Library, EntryPoint = "x264_encoder_close", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void x264_encoder_close(nint encoder);
    [DllImport(Library, EntryPoint = "x264_picture_alloc", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int x264_picture_alloc(nint picture, int csp, int width, int height);
    [DllImport(Library, EntryPoint = "x264_picture_clean", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void x264_picture_clean(nint picture);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public X264Native()
    {
    }
  }
}
