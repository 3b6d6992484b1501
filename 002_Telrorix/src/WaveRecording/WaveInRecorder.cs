using System;
using NAudio.Wave;

namespace WaveRecording
{
    /// <summary>
    /// The wave-in recorder of MicrophoneCapturer: NAudio's WaveIn with a function callback on the
    /// default device. DataAvailable carries each recorded block, RecordingStopped a stop that an
    /// exception caused.
    /// </summary>
    internal class WaveInRecorder : IDisposable
    {
        private readonly WaveIn waveIn;

        public event EventHandler<ExceptionEventArgs> DataAvailable;

        public event EventHandler<RecordingStoppedEventArgs> RecordingStopped;

        public WaveInRecorder(int sampleRate, int bitsPerSample, int channels)
        {
            waveIn = new WaveIn(WaveCallbackInfo.FunctionCallback()) { WaveFormat = new WaveFormat(sampleRate, bitsPerSample, channels) };
            waveIn.DataAvailable += (sender, e) =>
            {
                byte[] block = new byte[e.BytesRecorded];
                Buffer.BlockCopy(e.Buffer, 0, block, 0, block.Length);
                DataAvailable?.Invoke(this, new ExceptionEventArgs { Buffer = block });
            };
            waveIn.RecordingStopped += (sender, e) =>
            {
                if (e.Exception != null)
                {
                    RecordingStopped?.Invoke(this, new RecordingStoppedEventArgs { Exception = e.Exception });
                }
            };
        }

        /// <summary>
        /// A missing device or a refused open stops the recording at once, with its exception.
        /// </summary>
        public void Start()
        {
            try
            {
                waveIn.StartRecording();
            }
            catch (Exception ex)
            {
                RecordingStopped?.Invoke(this, new RecordingStoppedEventArgs { Exception = ex });
            }
        }

        public void Stop()
        {
            waveIn.StopRecording();
        }

        public void Dispose()
        {
            waveIn.Dispose();
        }
    }
}
