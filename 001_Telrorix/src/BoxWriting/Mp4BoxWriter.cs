/*
 * Wraps the native AAC encoder as an IAudioEncoder that turns a stream of 16-bit PCM bytes into
 * encoded AAC bytes. WriteBoxHeader must run first. It opens and configures the encoder, builds
 * the two-byte decoder configuration and creates the stream that holds PCM between calls. Encode
 * feeds the encoder only whole input blocks and keeps the rest for the next call. Flush drains
 * that rest and the encoder's delayed output, and Dispose closes the handle.
 */
using System.Runtime.CompilerServices;
namespace BoxWriting
{
  internal class Mp4BoxWriter : IAudioEncoder
  {
    private nint encoderHandle;
    private uint inputSampleCount;
    private uint maxOutputByteCount;
    /// <summary>
    /// Holds the byte[] decoder configuration built by WriteBoxHeader.
    /// </summary>
    private object configBuffer;
    private int outputBufferSize;
    /// <summary>
    /// Holds the MemoryStream of PCM bytes still waiting to fill a whole input block; Encode and
    /// Flush cast it, so both need WriteBoxHeader first.
    /// </summary>
    private object state;
    /// <summary>
    /// The open step of the AAC encoder: width and height carry the sample rate and the channel
    /// count. The encoder gives ADTS frames of AAC LC from 16-bit PCM.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteBoxHeader(int width, int height)
    {
      // The open call fills inputSampleCount, the samples taken per encode call, and
      // maxOutputByteCount, the largest output of one call; the block size and output buffers
      // below come from these two values.
      this.encoderHandle = AacInterop.AacEncoderNative.faacEncOpen((uint)width, (uint)height, ref this.inputSampleCount, ref this.maxOutputByteCount);
      if (this.encoderHandle == 0)
        throw new System.InvalidOperationException("The AAC encoder cannot open " + width + " Hz, " + height + " channels.");
      Telrorix.MFile.faacEncConfiguration configuration = AacInterop.AacEncoderNative.faacEncGetCurrentConfiguration(this.encoderHandle);
      configuration.mpegVersion = 0;
      configuration.aacObjectType = 2;
      configuration.bitRate = 64000;
      configuration.bandWidth = 0;
      configuration.outputFormat = 1;
      configuration.inputFormat = 1;
      if (AacInterop.AacEncoderNative.faacEncSetConfiguration(this.encoderHandle, configuration) == 0)
        throw new System.InvalidOperationException("The AAC encoder refused its configuration.");
      // AudioSpecificConfig: object type (5 bits), sampling frequency index (4), channels (4), 3 zero bits.
      int frequencyIndex = System.Array.IndexOf(new[] { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 }, width);
      // For 44100 Hz stereo the index is 4, so the first byte is 0x10 | (4 >> 1) = 0x12 and the
      // second is (0 << 7) | (2 << 3) = 0x10.
      this.configBuffer = new byte[] { (byte)(0x10 | (frequencyIndex >> 1)), (byte)(((frequencyIndex & 1) << 7) | (height << 3)) };
      this.outputBufferSize = (int)this.maxOutputByteCount;
      this.state = new System.IO.MemoryStream();
    }
    /// <summary>
    /// The 2-byte AudioSpecificConfig that an MP4 audio track takes as its decoder configuration.
    /// </summary>
    internal byte[] AudioSpecificConfig => (byte[])this.configBuffer;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] Encode(byte[] inputBuffer)
    {
      System.IO.MemoryStream pending = (System.IO.MemoryStream)this.state;
      pending.Write(inputBuffer, 0, inputBuffer.Length);
      // Two bytes per sample: with inputSampleCount 2048 a block is 4096 bytes, so 10000 pending
      // bytes give two blocks and keep 1808.
      int frameBytes = (int)this.inputSampleCount * 2;
      System.IO.MemoryStream encoded = new System.IO.MemoryStream();
      byte[] held = pending.ToArray();
      int offset = 0;
      for (; held.Length - offset >= frameBytes; offset += frameBytes)
        this.EncodeFrame(SubArray(held, offset, frameBytes), this.inputSampleCount, encoded);
      // The unused tail is written back so the next call starts with it; the result is empty when
      // the encoder gives no bytes for these blocks.
      pending.SetLength(0);
      pending.Write(held, offset, held.Length - offset);
      return encoded.ToArray();
    }
    /// <summary>
    /// Encodes the PCM still held, then takes the frames the encoder delayed until it gives none.
    /// </summary>
    public byte[] Flush()
    {
      System.IO.MemoryStream pending = (System.IO.MemoryStream)this.state;
      System.IO.MemoryStream encoded = new System.IO.MemoryStream();
      if (pending.Length > 0)
        this.EncodeFrame(pending.ToArray(), (uint)pending.Length / 2, encoded);
      pending.SetLength(0);
      // Calls with no samples make the encoder hand over what it still holds; the loop ends at the
      // first call that gives zero bytes.
      while (this.EncodeFrame(new byte[0], 0, encoded) > 0)
      {
      }
      return encoded.ToArray();
    }
    private int EncodeFrame(byte[] pcm, uint sampleCount, System.IO.MemoryStream encoded)
    {
      byte[] output = new byte[this.outputBufferSize];
      int length = AacInterop.AacEncoderNative.faacEncEncode(this.encoderHandle, pcm, sampleCount, output, (uint)output.Length);
      // Only a negative result is an error; zero just means this call produced no frame.
      if (length < 0)
        throw new System.InvalidOperationException("The AAC encoder failed with code " + length + ".");
      encoded.Write(output, 0, length);
      return length;
    }
    private static byte[] SubArray(byte[] data, int offset, int count)
    {
      byte[] part = new byte[count];
      System.Buffer.BlockCopy(data, offset, part, 0, count);
      return part;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      // The handle is reset to zero after closing, so a second Dispose does nothing.
      if (this.encoderHandle == 0)
        return;
      AacInterop.AacEncoderNative.faacEncClose(this.encoderHandle);
      this.encoderHandle = 0;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Mp4BoxWriter()
    {
    }
  }
}
