/*
 * Writes H.264 video and AAC or MP3 audio into an MP4 file through the native library, with one
 * lock serializing the writers and Close. SetAudioFormat must come before CreateOutput, which
 * opens the file and, if asked, adds the audio track. The video track is added only when the first
 * SPS arrives in the video data. Annex-B access units are rewritten as length-prefixed samples,
 * with either a fixed one-frame duration or durations taken from timestamps, one sample being held
 * back until the next timestamp is known. Audio bytes are split into frames, and part frames wait
 * for the next call.
 */
using System.Runtime.CompilerServices;
namespace Mp4Muxing
{
  internal class Mp4Muxer : System.IDisposable
  {
    private object currentPosition;
    private object elapsedTicks;
    private object delayState;
    /// <summary>
    /// Holds the video sample WriteTimedSample keeps back until the next timestamp gives its
    /// duration; it stays null until CreateOutput.
    /// </summary>
    private Queuing.ObjectPool<FrameBuffering.SampleHolder> sampleHolderPool;
    private Queuing.ObjectPool<byte[]> bufferPool;
    private object trackState;
    private int videoWidth;
    private int videoHeight;
    private bool disposed;
    private int lastAudioSize;
    private nint fileHandle;
    private uint videoTrackId;
    private uint audioTrackId;
    private uint fileState;
    private long lastDuration;
    private int audioFormat;
    private System.DateTime startTime;
    private bool isAdts;
    /// <summary>
    /// Counts the tracks added: the audio track in CreateOutput and the video track at the first
    /// SPS.
    /// </summary>
    private int savedTrackCount;
    /// <summary>
    /// audioTimeScale is zero until an audio track exists, hence the Max(1, ...); at 30 fps, 90
    /// frames make videoPosition 90000 over a time scale of 30000, which is 3000 ms.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public long CurrentPosition()
    {
      // Milliseconds of media written, the longer of the two tracks.
      return System.Math.Max(this.videoPosition * 1000L / this.videoTimeScale, this.audioPosition * 1000L / System.Math.Max(1, this.audioTimeScale));
    }
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public long GetElapsedTicks()
    {
      // Wall-clock time since CreateOutput set startTime, in 100-nanosecond ticks, not the length
      // of media written.
      return (System.DateTime.Now - this.startTime).Ticks;
    }
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetTrackCount()
    {
      return this.savedTrackCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTrackId(int value)
    {
    }
    public event Telrorix.MFile.CbGeneric<string> ProgressChanged;
    private uint videoTimeScale = 1000;
    private uint audioTimeScale;
    private int frameRate;
    private long videoPosition;
    private long audioPosition;
    /// <summary>
    /// The timestamp, in video units, of the sample held in sampleHolderPool.
    /// </summary>
    private long pendingTimestamp;
    /// <summary>
    /// When false, video samples are dropped and audio framing stops; SetRecording changes it
    /// without taking the lock.
    /// </summary>
    private bool recording = true;
    private byte[] audioConfiguration;
    /// <summary>
    /// The tail of the last audio call that did not hold a whole frame; it starts empty so the
    /// first call joins nothing.
    /// </summary>
    private byte[] audioRemainder = new byte[0];
    /// <summary>
    /// Taken by the three write methods and Close, so their calls from different threads never
    /// interleave on the native file.
    /// </summary>
    private readonly object locker = new object();
    /// <summary>
    /// The audio track's type (0x40 AAC, 0x6B MP3) and decoder configuration, set before
    /// CreateOutput.
    /// </summary>
    public void SetAudioFormat(int audioType, byte[] configuration)
    {
      this.audioFormat = audioType;
      this.audioConfiguration = configuration;
      // Only type 0x40 is parsed as ADTS; any other type goes through the MP3 frame parser.
      this.isAdts = audioType == 0x40;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateOutput(string filePath, int width, int height, int frameRate, int sampleRate, int channels, bool recordAudio)
    {
      this.fileHandle = Mp4Interop.Mp4Native.MP4CreateEx(filePath);
      if (this.fileHandle == 0)
        throw new System.IO.IOException("Cannot create the MP4 file " + filePath + ".");
      // The movie time scale of 1000 counts milliseconds; each track keeps its own scale.
      Mp4Interop.Mp4Native.MP4SetTimeScale(this.fileHandle, 1000);
      this.videoWidth = width;
      this.videoHeight = height;
      this.frameRate = frameRate;
      // One frame lasts 1000 units, so timestamps keep a millisecond's precision.
      this.videoTimeScale = (uint)frameRate * 1000;
      // Until a gap between timestamps is measured, a held sample is given one frame's duration.
      this.lastDuration = 1000;
      this.sampleHolderPool = new Queuing.ObjectPool<FrameBuffering.SampleHolder>(1);
      this.startTime = System.DateTime.Now;
      if (recordAudio)
      {
        // Set before the track is added because AudioFrameDuration reads it to choose the MP3
        // frame length.
        this.audioTimeScale = (uint)sampleRate;
        this.audioTrackId = Mp4Interop.Mp4Native.MP4AddAudioTrack(this.fileHandle, (uint)sampleRate, this.AudioFrameDuration(), (byte)this.audioFormat);
        if (this.audioTrackId == 0)
          throw new System.IO.IOException("Cannot add the audio track to " + filePath + ".");
        Mp4Interop.Mp4Native.MP4SetAudioProfileLevel(this.fileHandle, 0x29);
        if (this.audioConfiguration != null)
          Mp4Interop.Mp4Native.MP4SetTrackESConfiguration(this.fileHandle, this.audioTrackId, this.audioConfiguration, (uint)this.audioConfiguration.Length);
        this.savedTrackCount++;
      }
    }
    private ulong AudioFrameDuration()
    {
      // AAC frames carry 1024 samples; MP3 frames carry 1152 at MPEG-1 rates of 32000 Hz and up
      // and 576 below, counted in sample-rate units.
      if (this.audioFormat != 0x6B)
        return 1024;
      return this.audioTimeScale >= 32000 ? 1152UL : 576UL;
    }
    /// <summary>
    /// Takes the SPS and PPS of an Annex-B access unit into the video track, creating the track at
    /// the first SPS, and gives the other NAL units length-prefixed, or null when there are none.
    /// </summary>
    private byte[] TakeNalUnits(byte[] data)
    {
      System.IO.MemoryStream sample = new System.IO.MemoryStream();
      int start = -1;
      // i runs to data.Length inclusive so the last unit is closed at the end of the data as if a
      // start code followed; bytes before the first start code are skipped while start is -1.
      for (int i = 0; i <= data.Length; i++)
      {
        bool atStartCode = i + 2 < data.Length && data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1;
        if (!atStartCode && i < data.Length)
          continue;
        if (start >= 0)
        {
          int end = i;
          // A four-byte start code 00 00 00 01 leaves its first zero at the end of the previous
          // unit; trailing zeros are trimmed, except at the end of the data.
          while (end > start && data[end - 1] == 0 && i < data.Length)
            end--;
          byte[] nal = new byte[end - start];
          System.Buffer.BlockCopy(data, start, nal, 0, nal.Length);
          this.TakeNalUnit(nal, sample);
        }
        // start points past the three-byte code, and i += 2 plus the loop's i++ resumes at the
        // unit's first byte.
        start = i + 3;
        i += 2;
      }
      // A unit with no picture slice (the encoder's headers and SEI) writes no sample.
      return this.HasSlice(sample.ToArray()) ? sample.ToArray() : null;
    }
    private void TakeNalUnit(byte[] nal, System.IO.MemoryStream sample)
    {
      if (nal.Length == 0)
        return;
      // The low five bits of the header byte are the H.264 NAL unit type: 7 is an SPS, 8 a PPS.
      int type = nal[0] & 0x1F;
      if (type == 7)
      {
        if (this.videoTrackId == 0)
        {
          // nal[1], nal[2] and nal[3] are the SPS profile, constraint flags and level; the default
          // sample duration of 1000 units is one frame.
          this.videoTrackId = Mp4Interop.Mp4Native.MP4AddH264VideoTrack(this.fileHandle, this.videoTimeScale, 1000, (ushort)this.videoWidth, (ushort)this.videoHeight, nal[1], nal[2], nal[3], 3);
          Mp4Interop.Mp4Native.MP4SetVideoProfileLevel(this.fileHandle, 0x7F);
          this.savedTrackCount++;
        }
        // Every SPS is stored, repeats included; SPS and PPS units never enter the sample itself.
        Mp4Interop.Mp4Native.MP4AddH264SequenceParameterSet(this.fileHandle, this.videoTrackId, nal, (ushort)nal.Length);
        return;
      }
      if (type == 8)
      {
        Mp4Interop.Mp4Native.MP4AddH264PictureParameterSet(this.fileHandle, this.videoTrackId, nal, (ushort)nal.Length);
        return;
      }
      // Other units, SEI and slices alike, go into the sample after a four-byte big-endian length:
      // a 300-byte slice gets the prefix 00 00 01 2C.
      sample.WriteByte((byte)(nal.Length >> 24));
      sample.WriteByte((byte)(nal.Length >> 16));
      sample.WriteByte((byte)(nal.Length >> 8));
      sample.WriteByte((byte)nal.Length);
      sample.Write(nal, 0, nal.Length);
    }
    private void WriteVideoSample(FrameBuffering.SampleHolder holder, long duration)
    {
      byte[] sample = (byte[])holder.payload;
      // holder.sampleSize bounds the bytes written; a sample holding an IDR slice is marked as a
      // sync sample.
      if (!Mp4Interop.Mp4Native.MP4WriteSample(this.fileHandle, this.videoTrackId, sample, (uint)holder.sampleSize, (ulong)duration, 0, this.IsSync(sample)))
        throw new System.IO.IOException("Writing a video sample failed.");
      this.videoPosition += duration;
    }
    private bool IsSync(byte[] sample)
    {
      return this.FindNalType(sample, type => type == 5);
    }
    private bool HasSlice(byte[] sample)
    {
      return this.FindNalType(sample, type => type >= 1 && type <= 5);
    }
    private bool FindNalType(byte[] sample, System.Func<int, bool> match)
    {
      // Steps from one length prefix to the next: at i = 0 a prefix of 00 00 00 05 puts the next
      // unit at i = 9; the condition keeps the header byte at i + 4 in range.
      for (int i = 0; i + 4 < sample.Length; i += 4 + (sample[i] << 24 | sample[i + 1] << 16 | sample[i + 2] << 8 | sample[i + 3]))
        if (match(sample[i + 4] & 0x1F))
          return true;
      return false;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessQueue()
    {
      // The sample held back by WriteTimedSample goes out with the duration of the one before it.
      FrameBuffering.SampleHolder holder;
      if (this.sampleHolderPool != null && this.sampleHolderPool.TryGet(out holder))
        this.WriteVideoSample(holder, this.lastDuration);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteVideoData(byte[] data)
    {
      lock (this.locker)
      {
        byte[] sample = this.TakeNalUnits(data);
        if (sample == null || !this.recording)
          return;
        // A sample kept back by WriteTimedSample goes out first so samples stay in order; this one
        // then gets a fixed one-frame duration.
        this.ProcessQueue();
        this.WriteVideoSample(new FrameBuffering.SampleHolder { payload = sample, sampleSize = sample.Length }, 1000);
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteTimedSample(byte[] data, System.TimeSpan timestamp)
    {
      lock (this.locker)
      {
        byte[] sample = this.TakeNalUnits(data);
        if (sample == null || !this.recording)
          return;
        // Milliseconds times frameRate gives units of videoTimeScale, which is frameRate * 1000:
        // at 30 fps, 100 ms becomes 3000 units, three frames.
        long units = (long)(timestamp.TotalMilliseconds * this.frameRate);
        if (this.sampleHolderPool.Count() > 0)
        {
          // The held sample lasts until this timestamp; Max turns repeated or backward timestamps
          // into a duration of 1 rather than zero or less.
          this.lastDuration = System.Math.Max(1, units - this.pendingTimestamp);
          this.ProcessQueue();
        }
        this.pendingTimestamp = units;
        // This sample waits until the next call or Close gives it a duration.
        this.sampleHolderPool.Push(new FrameBuffering.SampleHolder { payload = sample, sampleSize = sample.Length });
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteAudioData(byte[] data, int length)
    {
      lock (this.locker)
      {
        // The encoder's output need not end on a frame: the part of a frame waits for the rest.
        if (this.audioRemainder.Length > 0)
        {
          byte[] joined = new byte[this.audioRemainder.Length + length];
          System.Buffer.BlockCopy(this.audioRemainder, 0, joined, 0, this.audioRemainder.Length);
          System.Buffer.BlockCopy(data, 0, joined, this.audioRemainder.Length, length);
          data = joined;
          length = joined.Length;
        }
        // Six bytes are needed to read an ADTS length, so a shorter tail always waits in
        // audioRemainder.
        int offset = 0;
        // Each frame is a sample: ADTS frames lose their header, MP3 frames are kept whole.
        for (; offset + 6 <= length && this.recording;)
        {
          int header = 0;
          int frameLength;
          if (this.isAdts)
          {
            // A protection-absent bit of 1 means a 7-byte ADTS header, 0 a 9-byte one with CRC;
            // the 13-bit frame length, header included, spans bytes 3 to 5.
            header = (data[offset + 1] & 1) == 1 ? 7 : 9;
            frameLength = (data[offset + 3] & 3) << 11 | data[offset + 4] << 3 | data[offset + 5] >> 5;
          }
          else
          {
            frameLength = Mp3FrameLength(data, offset);
          }
          // For MP3 the header stays in the sample, so header is 0 and a zero length from
          // Mp3FrameLength means no valid frame.
          if (frameLength <= header)
            throw new System.IO.InvalidDataException("Audio data holds no frame at " + offset + ".");
          // A frame running past the data waits for the next call, together with the bytes after
          // it.
          if (offset + frameLength > length)
            break;
          byte[] sample = new byte[frameLength - header];
          System.Buffer.BlockCopy(data, offset + header, sample, 0, sample.Length);
          if (!Mp4Interop.Mp4Native.MP4WriteSample(this.fileHandle, this.audioTrackId, sample, (uint)sample.Length, this.AudioFrameDuration(), 0, true))
            throw new System.IO.IOException("Writing an audio sample failed.");
          this.audioPosition += (long)this.AudioFrameDuration();
          this.lastAudioSize = sample.Length;
          offset += frameLength;
        }
        // The bytes from offset on, a part frame or everything when recording is off, are kept for
        // the next call.
        this.audioRemainder = new byte[length - offset];
        System.Buffer.BlockCopy(data, offset, this.audioRemainder, 0, this.audioRemainder.Length);
      }
    }
    /// <summary>
    /// The byte length of the MPEG audio layer III frame whose header starts at offset.
    /// </summary>
    internal static int Mp3FrameLength(byte[] data, int offset)
    {
      // Checks the frame sync and the layer bits 01 that mark layer III; anything else gives 0.
      if (data[offset] != 0xFF || (data[offset + 1] & 0xE6) != 0xE2)
        return 0;
      bool mpeg1 = (data[offset + 1] & 0x18) == 0x18;
      int[] rates = mpeg1 ? new[] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 } : new[] { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
      int[] sampleRates = { 44100, 48000, 32000, 0 };
      int version = (data[offset + 1] >> 3) & 3;
      // Version 3 is MPEG-1 at the table rate, 2 is MPEG-2 at half of it, and other values take a
      // quarter.
      int sampleRate = sampleRates[(data[offset + 2] >> 2) & 3] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
      int bitRate = rates[data[offset + 2] >> 4] * 1000;
      if (sampleRate == 0 || bitRate == 0)
        return 0;
      // At MPEG-1, 128 kbps, 44100 Hz and no padding: 144 * 128000 / 44100 = 417 bytes; the
      // padding bit adds one.
      return (mpeg1 ? 144 : 72) * bitRate / sampleRate + ((data[offset + 2] >> 1) & 1);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close()
    {
      lock (this.locker)
      {
        // A zero handle means the file is already closed, so a second Close does nothing.
        if (this.fileHandle == 0)
          return;
        // The finally closes the file even if writing the held sample throws, and zeroes the
        // handle so later calls return early.
        try
        {
          this.ProcessQueue();
        }
        finally
        {
          Mp4Interop.Mp4Native.MP4Close(this.fileHandle);
          this.fileHandle = 0;
        }
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRecording(bool enabled)
    {
      this.recording = enabled;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      // The disposed flag limits Dispose to a single Close call.
      if (this.disposed)
        return;
      this.disposed = true;
      this.Close();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Mp4Muxer()
    {
    }
  }
}
