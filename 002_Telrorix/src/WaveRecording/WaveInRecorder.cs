using System;
using NAudio.Wave;

namespace qk8pkiMEq1xxeanNnkG
{
    /// <summary>
    /// The wave-in recorder of MicrophoneCapturer: NAudio's WaveIn with a function callback on the
    /// default device. yUE6QwIsmr carries each recorded block, HmM6uyJoVR a stop that an
    /// exception caused.
    /// </summary>
    internal class JL5zU7XFYupgUtghvO9 : IDisposable
    {
        private readonly WaveIn waveIn;

        public event EventHandler<ExceptionEventArgs> yUE6QwIsmr;

        public event EventHandler<XUrNTFe0SasqXK0xl9r.RecordingStoppedEventArgs> HmM6uyJoVR;

        public JL5zU7XFYupgUtghvO9(int sampleRate, int bitsPerSample, int channels)
        {
            waveIn = new WaveIn(WaveCallbackInfo.FunctionCallback()) { WaveFormat = new WaveFormat(sampleRate, bitsPerSample, channels) };
            waveIn.DataAvailable += (sender, e) =>
            {
                byte[] block = new byte[e.BytesRecorded];
                Buffer.BlockCopy(e.Buffer, 0, block, 0, block.Length);
                yUE6QwIsmr?.Invoke(this, new ExceptionEventArgs { KPeqfqwZEE = block });
            };
            waveIn.RecordingStopped += (sender, e) =>
            {
                if (e.Exception != null)
                {
                    HmM6uyJoVR?.Invoke(this, new XUrNTFe0SasqXK0xl9r.RecordingStoppedEventArgs { KPeqfqwZEE = e.Exception });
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
                HmM6uyJoVR?.Invoke(this, new XUrNTFe0SasqXK0xl9r.RecordingStoppedEventArgs { KPeqfqwZEE = ex });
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
