using System.Runtime.CompilerServices;
namespace Mp4Muxing
{
  /// <summary>
  /// Holds the state of one recording: the native file handle, the video and audio track ids, frame
  /// size and timing, plus pools of sample holders and byte buffers.
  /// </summary>
  internal class Mp4Muxer : System.IDisposable
  {
    private object currentPosition;
    private object elapsedTicks;
    private object delayState;
    private Queuing.ObjectPool<FrameBuffering.SampleHolder> sampleHolderPool;
    private Queuing.ObjectPool<byte[]> bufferPool;
    private object trackState;
    private int videoWidth;
    private int videoHeight;
    private bool disposed;
    private int lastAudioSize;
    /// <summary>
    /// Native handle returned by MP4CreateEx; it must be passed to MP4Close exactly once when the
    /// file is finished.
    /// </summary>
    private nint fileHandle;
    private uint videoTrackId;
    private uint audioTrackId;
    private uint fileState;
    /// <summary>
    /// Duration of the previous sample, kept so the next sample's duration can be derived from it.
    /// </summary>
    private long lastDuration;
    private int audioFormat;
    private System.DateTime startTime;
    /// <summary>
    /// Whether audio data arrives with ADTS headers.
    /// </summary>
    private bool isAdts;
    private int savedTrackCount;
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public long CurrentPosition()
    {
      return 0L;
    }
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public long GetElapsedTicks()
    {
      return 0L;
    }
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetTrackCount()
    {
      return 0;
    }
    [System.Runtime.CompilerServices.SpecialName]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTrackId(int value)
    {
    }
    /// <summary>
    /// Raised with a text message as the recording progresses.
    /// </summary>
    public event Telrorix.MFile.CbGeneric1<string> ProgressChanged;
    /// <summary>
    /// The frame rate and the sample rate give the time scales for the video and audio tracks; the
    /// audio track is added only when recordAudio is true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateOutput(string filePath, int width, int height, int frameRate, int sampleRate, int channels, bool recordAudio)
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessQueue()
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteVideoData(byte[] data)
    {
    }
    /// <summary>
    /// The timestamp sets the sample's duration relative to the previous sample.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteTimedSample(byte[] data, System.TimeSpan timestamp)
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteAudioData(byte[] data, int length)
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close()
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRecording(bool enabled)
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      // Repeated calls return at once, so disposing more than once has no further effect.
      if (this.disposed)
        return;
      this.disposed = true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Mp4Muxer()
    {
    }
  }
}
