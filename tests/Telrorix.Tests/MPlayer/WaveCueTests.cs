using System.IO;
using System.Linq;
using NAudio.Wave;
using RecordArchive;
using Resolution;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    // RecordReader.ParseRecords stays short: every chunk tag it compares with is a hidden string.
    public class WaveCueTests
    {
        [Fact]
        public void CuesWrittenWithTheWaveAreReadBackAndTheSamplesStay()
        {
            string path = TestFiles.NewPath(".wav");
            byte[] pcm = TestFiles.Tone(8000, 1, 0.5);
            using (JournalWriter writer = new JournalWriter(path, new WaveFormat(8000, 16, 1)))
            {
                writer.Write(pcm, 0, pcm.Length);
                writer.AppendEntry(100, "start");
                writer.AppendEntry(3000, "end");
            }
            using (TargetResolver resolver = new TargetResolver(path))
            {
                // Entries come back in the order they were appended, with position and label
                // intact.
                Assert.Equal(new[] { "100 start", "3000 end" }, resolver.Target().Entries.Select(e => e.Position + " " + e.Label));
                byte[] samples = new byte[pcm.Length];
                Assert.Equal(pcm.Length, resolver.Read(samples, 0, samples.Length));
                Assert.Equal(pcm, samples);
            }
            // The RIFF size at bytes 4–7 (little-endian) must cover the appended cue data, so it
            // equals the file length minus the 8-byte header.
            Assert.Equal(new FileInfo(path).Length - 8, File.ReadAllBytes(path).Skip(4).Take(4).Select((b, i) => (long)b << (8 * i)).Sum());
        }

        [Fact]
        public void AWaveWithoutCuesHasNoTarget()
        {
            string path = TestFiles.NewPath(".wav");
            using (JournalWriter writer = new JournalWriter(path, new WaveFormat(8000, 16, 1)))
            {
                writer.Write(new byte[100], 0, 100);
            }
            using (TargetResolver resolver = new TargetResolver(path))
            {
                // With no cues, Target() is null rather than empty.
                Assert.Null(resolver.Target());
            }
        }
    }
}
