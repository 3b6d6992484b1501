using System;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using Telrorix.MPlayer;
using WaveIO;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    [Collection("winmm")]
    public class PlayerTests
    {
        [Fact]
        public void ThePublicCallsRefuseWhileTheTrialCheckCannotPass()
        {
            // Any exception counts; the type is not checked.
            Assert.ThrowsAny<Exception>(() => PlayerFactory.CreateAudioPlayer(0, 8000, 1));
            Assert.ThrowsAny<Exception>(() => PlayerFactory.ParseWaveFile(TestFiles.NewPath(".wav")));
        }

        [Fact]
        public void TheChainBehindTheCheckPlaysTheBytesOnTheSpeaker()
        {
            string speaker = TestFiles.NewPath(".pcm");
            // Playback is read back from the file this variable names.
            Environment.SetEnvironmentVariable("WINMM_WAVEOUT_FILE", speaker);
            byte[] pcm = TestFiles.Tone(8000, 1, 0.3);
            // Built as AudioPlayer builds it: format, a queue of one second, the wave-out player.
            WaveFormat format = new WaveFormat(8000, 16, 1);
            BufferedWaveProvider queue = new BufferedWaveProvider(format) { BufferDuration = TimeSpan.FromSeconds(1) };
            // Overflowing AddSamples drops bytes instead of throwing.
            queue.DiscardOnBufferOverflow = true;
            // Function callbacks need no window message loop on the test thread.
            using (WaveOut player = new WaveOut(WaveCallbackInfo.FunctionCallback()) { DeviceNumber = 0 })
            {
                player.Init(queue);
                player.Play();
                queue.AddSamples(pcm, 0, pcm.Length);
                Assert.True(queue.BufferedBytes > 0);
                // At most about two seconds for the queue to drain.
                for (int i = 0; i < 100 && queue.BufferedBytes > 0; i++)
                {
                    Thread.Sleep(20);
                }
                Assert.Equal(0, queue.BufferedBytes);
                // Gives the last buffers time to reach the output before Stop.
                Thread.Sleep(400);
                player.Stop();
            }
            byte[] played = File.ReadAllBytes(speaker);
            // The output may have silence around it, so the tone is looked for as an unbroken run
            // at any offset.
            Assert.Contains(Enumerable.Range(0, played.Length - pcm.Length + 1), i => played.Skip(i).Take(pcm.Length).SequenceEqual(pcm));

            // One second holds 16000 bytes: what overflows is dropped, and Clear empties the queue.
            queue.AddSamples(new byte[20000], 0, 20000);
            Assert.Equal(16000, queue.BufferedBytes);
            queue.ClearBuffer();
            Assert.Equal(0, queue.BufferedBytes);
        }

        /// <summary>A mono 16-bit wave file; formatSize 18 adds the two extra format bytes, zero.</summary>
        private static string MakeWave(short[] samples, int formatSize = 16)
        {
            string path = TestFiles.NewPath(".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // RIFF size = 4 ("WAVE") + 8 + formatSize + 8 + data bytes; for 16 and 100
                // samples, 236.
                w.Write("RIFF".ToCharArray()); w.Write(20 + formatSize + samples.Length * 2); w.Write("WAVEfmt ".ToCharArray());
                // Byte rate 44100 = 22050 Hz * 2 bytes; block align 2.
                w.Write(formatSize); w.Write((short)1); w.Write((short)1); w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16);
                // Zero extra format bytes: none for 16, two for 18.
                w.Write(new byte[formatSize - 16]);
                w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
                foreach (short s in samples) w.Write(s);
            }
            return path;
        }

        [Fact]
        public void AWaveFileIsReadSavedBackAndCut()
        {
            short[] samples = Enumerable.Range(0, 100).Select(i => (short)(i * 300 - 15000)).ToArray();
            string path = MakeWave(samples);
            WaveFile wave = new WaveFile(path);
            Assert.Equal(1, wave.GetChannels());
            Assert.Equal(22050u, wave.GetSampleRate());
            Assert.Equal(16, wave.GetBitsPerSample());
            Assert.Equal(1, wave.GetAudioFormat());
            Assert.Equal(samples, wave.GetSamples());
            string copy = TestFiles.NewPath(".wav");
            Assert.True(wave.Save(copy));
            // Saving must reproduce the file byte for byte.
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(copy));
            // Both ends are included: 10 to 20 gives 11 samples.
            Assert.Equal(samples.Skip(10).Take(11).ToArray(), wave.ExtractSamples(10, 20));
        }

        [Fact]
        public void AWaveFileOpenElsewhereIsReadAndItsZeroExtraFormatBytesAreSaved()
        {
            short[] samples = { 1, -2, 3 };
            string path = MakeWave(samples, 18);
            string copy = TestFiles.NewPath(".wav");
            // Held open with FileShare.Read; reading must still succeed alongside it.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                WaveFile wave = new WaveFile(path);
                Assert.Equal(samples, wave.GetSamples());
                Assert.True(wave.Save(copy));
            }
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(copy));
        }

        [Fact]
        public void AMissingWaveFileThrows()
        {
            // A missing file throws rather than giving an empty wave.
            Assert.Throws<FileNotFoundException>(() => new WaveFile(TestFiles.NewPath(".wav")));
        }
    }
}
