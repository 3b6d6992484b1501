using System;
using System.IO;
using System.Linq;
using Telrorix.MFile;
using Xunit;

namespace Telrorix.Tests.MFile
{
    public class AudioFileMakerTests
    {
        /// <summary>A second of tone at 44100 Hz through the maker, and the file it writes.</summary>
        private static byte[] Encode(string extension, AudioCodecType codec, int channels)
        {
            string path = TestFiles.NewPath(extension);
            using (AudioFileMaker maker = new AudioFileMaker())
            {
                maker.Initialize(path, codec, 44100, channels);
                maker.AddAudioFrame(TestFiles.Tone(44100, channels, 1));
                maker.Close(true);
            }
            return File.ReadAllBytes(path);
        }

        [Fact]
        public void PcmGoesIntoAWaveFileWithItsHeader()
        {
            string path = TestFiles.NewPath(".wav");
            byte[] pcm = TestFiles.Tone(44100, 2, 0.5);
            using (AudioFileMaker maker = new AudioFileMaker())
            {
                maker.Initialize(path, 44100, 2);
                // Two calls, split at byte 1000, must be joined without gap or overlap.
                maker.AddAudioFrame(pcm.Take(1000).ToArray());
                maker.AddAudioFrame(pcm.Skip(1000).ToArray());
                maker.Close(true);
            }
            byte[] file = File.ReadAllBytes(path);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(file, 0, 4));
            // The RIFF size counts everything after its own 8 bytes.
            Assert.Equal(file.Length - 8, BitConverter.ToInt32(file, 4));
            Assert.Equal("WAVEfmt ", System.Text.Encoding.ASCII.GetString(file, 8, 8));
            // Header fields: format 1 at 20, channels at 22, rate at 24, bits at 34, "data" at 36,
            // data length at 40; samples start at 44.
            Assert.Equal(1, BitConverter.ToInt16(file, 20));
            Assert.Equal(2, BitConverter.ToInt16(file, 22));
            Assert.Equal(44100, BitConverter.ToInt32(file, 24));
            Assert.Equal(16, BitConverter.ToInt16(file, 34));
            Assert.Equal("data", System.Text.Encoding.ASCII.GetString(file, 36, 4));
            Assert.Equal(pcm.Length, BitConverter.ToInt32(file, 40));
            Assert.Equal(pcm, file.Skip(44).ToArray());
        }

        [Fact]
        public void AnEmptyWaveFileIsStillValid()
        {
            string path = TestFiles.NewPath(".wav");
            AudioFileMaker maker = new AudioFileMaker();
            maker.Initialize(path, 8000, 1);
            // Dispose without Close still finishes the header.
            maker.Dispose();
            byte[] file = File.ReadAllBytes(path);
            // Header only: 44 bytes, RIFF size 44 - 8 = 36, data length 0.
            Assert.Equal(44, file.Length);
            Assert.Equal(36, BitConverter.ToInt32(file, 4));
            Assert.Equal(0, BitConverter.ToInt32(file, 40));
        }

        [Fact]
        public void AacGivesAdtsFramesOfTheRateAndChannels()
        {
            byte[] file = Encode(".aac", AudioCodecType.AAC, 2);
            int frames = 0;
            // Walks the ADTS frames back to back; each header's 13-bit length counts the header
            // too.
            for (int offset = 0; offset < file.Length; frames++)
            {
                Assert.Equal(0xFF, file[offset]);
                // Mask 0xF6 keeps the sync bits and the two layer bits, and skips the version and
                // protection bits.
                Assert.Equal(0xF0, file[offset + 1] & 0xF6);
                Assert.Equal(4, (file[offset + 2] >> 2) & 0xF); // 44100 Hz
                // The 3-bit channel field spans the last bit of byte 2 and the top two bits of
                // byte 3.
                Assert.Equal(2, ((file[offset + 2] & 1) << 2) | (file[offset + 3] >> 6));
                offset += (file[offset + 3] & 3) << 11 | file[offset + 4] << 3 | file[offset + 5] >> 5;
            }
            // A second is 43 frames of 1024 samples, plus the encoder's delay.
            Assert.InRange(frames, 43, 46);
        }

        [Fact]
        public void Mp3GivesMpegAudioFramesOfTheRateAndChannels()
        {
            byte[] file = Encode(".mp3", AudioCodecType.MP3, 1);
            int frames = 0;
            for (int offset = 0; offset < file.Length; frames++)
            {
                Assert.Equal(0xFFFB, file[offset] << 8 | file[offset + 1]); // MPEG-1 layer III
                Assert.Equal(0, (file[offset + 2] >> 2) & 3); // 44100 Hz
                Assert.Equal(3, file[offset + 3] >> 6); // one channel
                offset += Mp4Muxing.Mp4Muxer.Mp3FrameLength(file, offset);
            }
            // MPEG-1 layer III frames hold 1152 samples: 44100 / 1152 is about 38.3, plus encoder
            // padding.
            Assert.InRange(frames, 38, 42);
        }
    }
}
