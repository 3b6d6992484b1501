/*
 * Streams raw PCM bytes to a wave output device: the constructor sizes a bounded buffer, opens the
 * chosen device on it and starts playback, so Play only appends bytes that the device drains in
 * the background.
 */
using System;
using Telrorix.MPlayer;
using App.Bootstrap;
using App.Embedded;
using NAudio.Wave;
using TrialGuard;

namespace Audio.Playback
{
    partial class AudioPlayer : IAudioPlayer, IDisposable
    {
        private BufferedWaveProvider queue;
        private IWavePlayer player;
        int frameSize;
        private WaveFormat format;
        byte[] frameBuffer;

        public int FrameCountInQueue
        {
            get
            {
                // Counted in 10 ms frames and rounded down, so a leftover smaller than one frame
                // is not counted.
                if (queue == null)
                    return 0;
                else
                    return queue.BufferedBytes / frameSize;
            }
        }

        static AudioPlayer()
        {
            EmbeddedAssemblyLoader.EnsureInitialized();
        }

        public AudioPlayer(int devNumber, int samplesPerSec, int channels, int bitsPerSample, int multiples)
        {
            Bootstrapper.NoOp();
            InitializeInstance(this);
            TrialChecker.EnforceExpiry();
            if (multiples < 1)
                multiples = 1;
            this.format = new WaveFormat(samplesPerSec, bitsPerSample, channels);
            // Holds at most multiples seconds of audio; with discard on overflow, bytes beyond
            // that are dropped instead of raising an error.
            this.queue = new BufferedWaveProvider(this.format) { BufferDuration = TimeSpan.FromSeconds(multiples) };
            this.queue.DiscardOnBufferOverflow = true;
            // Bytes in 10 ms of audio: 44100 Hz, 16 bits and 2 channels give 441 * 16 / 8 * 2 =
            // 1764.
            this.frameSize = samplesPerSec / 100 * bitsPerSample / 8 * channels;
            this.frameBuffer = new byte[this.frameSize];
            this.player = new WaveOut(WaveCallbackInfo.FunctionCallback()) { DeviceNumber = devNumber };
            this.player.Init(this.queue);
            this.player.Play();
        }

        public void Play(byte[] bytes)
        {
            if (TrialChecker.HasSessionExpired())
                return;
            if (bytes == null || bytes.Length == 0)
                return;
            this.queue.AddSamples(bytes, 0, bytes.Length);
        }

        public void Clear()
        {
            this.queue.ClearBuffer();
        }

        public void Dispose()
        {
            // Stopped first so the device no longer reads the buffer while it is cleared.
            this.player.Stop();
            this.queue.ClearBuffer();
            this.player.Dispose();
        }
    }
}
