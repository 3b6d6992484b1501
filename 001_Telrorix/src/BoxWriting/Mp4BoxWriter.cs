using System.Runtime.CompilerServices;
namespace BoxWriting
{
  /// <summary>
  /// Owns a native encoder handle, so Dispose must run to release it.
  /// </summary>
  internal class Mp4BoxWriter : System.IDisposable
  {
    private nint encoderHandle;
    private uint inputSampleCount;
    private uint maxOutputByteCount;
    private object configBuffer;
    private int outputBufferSize;
    private object state;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteBoxHeader(int width, int height)
    {
    }
    /// <summary>
    /// The input holds raw PCM samples; the return value is the encoded data.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] Encode(byte[] inputBuffer)
    {
      return null;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Mp4BoxWriter()
    {
    }
  }
}
