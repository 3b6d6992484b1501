/*
 * Declares the cdecl exports of the native MP4 writing library that Mp4Muxer drives. The calls
 * create a file, set its time scale, add an H.264 or audio track, attach parameter sets or a
 * decoder configuration, write samples and close. The muxer treats a returned handle or track id
 * of zero as failure, and the file handle is the first argument of every later call.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Mp4Interop
{
  internal class Mp4Native
  {
    [DllImport("OMFile2.dll", EntryPoint = "MP4CreateEx", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint MP4CreateEx(string fileName, uint verbosity = 0, int flags = 1, int addFileType = 1, string majorBrand = "", uint minorVersion = 0, string[] compatibleBrands = null, uint compatibleBrandCount = 0);
    [DllImport("OMFile2.dll", EntryPoint = "MP4SetTimeScale", CallingConvention = CallingConvention.Cdecl)]
    internal static extern bool MP4SetTimeScale(nint file, uint timeScale);
    [DllImport("OMFile2.dll", EntryPoint = "MP4AddH264VideoTrack", CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint MP4AddH264VideoTrack(nint file, uint timeScale, ulong sampleDuration, ushort width, ushort height, byte profile, byte profileCompatibility, byte level, byte lengthSize);
    [DllImport("OMFile2.dll", EntryPoint = "MP4SetVideoProfileLevel", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MP4SetVideoProfileLevel(nint file, byte level);
    [DllImport("OMFile2.dll", EntryPoint = "MP4AddH264SequenceParameterSet", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MP4AddH264SequenceParameterSet(nint file, uint trackId, byte[] data, ushort length);
    [DllImport("OMFile2.dll", EntryPoint = "MP4AddH264PictureParameterSet", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MP4AddH264PictureParameterSet(nint file, uint trackId, byte[] data, ushort length);
    [DllImport("OMFile2.dll", EntryPoint = "MP4AddAudioTrack", CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint MP4AddAudioTrack(nint file, uint timeScale, ulong sampleDuration, byte audioType = 64);
    [DllImport("OMFile2.dll", EntryPoint = "MP4SetAudioProfileLevel", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MP4SetAudioProfileLevel(nint file, byte level);
    [DllImport("OMFile2.dll", EntryPoint = "MP4SetTrackESConfiguration", CallingConvention = CallingConvention.Cdecl)]
    internal static extern bool MP4SetTrackESConfiguration(nint file, uint trackId, byte[] config, uint configSize);
    [DllImport("OMFile2.dll", EntryPoint = "MP4WriteSample", CallingConvention = CallingConvention.Cdecl)]
    internal static extern bool MP4WriteSample(nint file, uint trackId, byte[] data, uint length, ulong duration, ulong renderingOffset = 0, bool isSyncSample = true);
    [DllImport("OMFile2.dll", EntryPoint = "MP4Close", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MP4Close(nint file, uint flags = 0);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Mp4Native()
    {
    }
  }
}
