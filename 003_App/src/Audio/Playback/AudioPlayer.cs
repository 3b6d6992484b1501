using System;
using Telrorix.MPlayer;
using App.Bootstrap;
using App.Embedded;
using Blocks;
using TrialGuard;

namespace Audio.Playback
{
    partial class AudioPlayer : IAudioPlayer, IDisposable
    {
        private eDhPSqsBSOEoNKkuiDi.sYno2LshercPDtZXrcC queue;
        private T40E9tMQiqWMo8QCEiT.lpsPROMreX6MLvaFBIs player;
        int frameSize;
        private BlockReader format;
        byte[] frameBuffer;

        public int FrameCountInQueue
        {
            get
            {
                if (queue == null)
                    return 0;
                else
                    return queue.Xd8OfI6JXe() / frameSize;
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
            // Values below 1 are raised to 1, so the queue always gets a positive multiple.
            if (multiples < 1)
                multiples = 1;
            this.format = new BlockReader(samplesPerSec, bitsPerSample, channels);
            this.queue = new eDhPSqsBSOEoNKkuiDi.sYno2LshercPDtZXrcC(this.format, multiples);
            this.queue.UFwOGNrHh2(true);
            // One frame holds 10 ms of audio, and the division truncates first. For example, 44100
            // Hz, 16-bit stereo gives 441 * 2 * 2 = 1764 bytes, and 22050 Hz gives 220 samples.
            this.frameSize = samplesPerSec / 100 * bitsPerSample / 8 * channels;
            this.frameBuffer = new byte[this.frameSize];
            this.player = new RbHJMdMgfgohW01kFPT.Mt7Xx7M3spAESrEM7pi { DeviceNumber = devNumber };
            this.player.Vprtwmyisla(this.queue);
            this.player.Play();
        }

        public void Play(byte[] bytes)
        {
            // Once the trial session has expired, incoming audio is dropped without any error.
            if (TrialChecker.HasSessionExpired())
                return;
            // Null or empty input is ignored, so nothing is queued.
            if (bytes == null || bytes.Length == 0)
                return;
            this.queue.d98OMPlggv(bytes, 0, bytes.Length);
        }

        public void Clear()
        {
            this.queue.L5pOYbYsVq();
        }

        public void Dispose()
        {
            // The player is stopped before the queue is emptied and the player released.
            this.player.Stop();
            this.queue.L5pOYbYsVq();
            ((IDisposable)this.player).Dispose();
        }
    }
}
