using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Telrorix.MFile;
using Xunit;

namespace Telrorix.Tests.MFile
{
    public class VideoFileMakerTests
    {
        private static Bitmap Frame(int i)
        {
            Bitmap frame = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(frame))
            {
                // Mod 256 keeps each component in 0..255 for any i; i * 12 passes 255 from i = 22.
                g.Clear(Color.FromArgb(i * 12 % 256, 80, 255 - i * 12 % 256));
            }
            return frame;
        }

        /// <summary>The sample count of each track's stsz box, keyed by its sample entry (avc1, mp4a).</summary>
        private static Dictionary<string, int> Tracks(string path)
        {
            byte[] file = File.ReadAllBytes(path);
            Dictionary<string, int> tracks = new Dictionary<string, int>();
            string entry = null;
            Walk(file, 0, file.Length, ref entry, tracks);
            return tracks;
        }

        private static void Walk(byte[] file, int start, int end, ref string entry, Dictionary<string, int> tracks)
        {
            // Needs a full 8-byte header (big-endian size, then type) before reading a box.
            for (int at = start; at + 8 <= end;)
            {
                int size = file[at] << 24 | file[at + 1] << 16 | file[at + 2] << 8 | file[at + 3];
                string type = Encoding.ASCII.GetString(file, at + 4, 4);
                // Only these container boxes are entered; all others are skipped by their size.
                if (type == "moov" || type == "trak" || type == "mdia" || type == "minf" || type == "stbl")
                {
                    Walk(file, at + 8, at + size, ref entry, tracks);
                }
                else if (type == "stsd")
                {
                    // 8-byte header, 4 bytes version and flags, 4 entry count, 4 entry size: the
                    // first entry's type is at 20.
                    entry = Encoding.ASCII.GetString(file, at + 20, 4);
                }
                else if (type == "stsz")
                {
                    // 8-byte header, 4 version and flags, 4 sample size: the count is at 16.
                    // Assumes stsd comes before stsz in the same stbl.
                    tracks[entry] = file[at + 16] << 24 | file[at + 17] << 16 | file[at + 18] << 8 | file[at + 19];
                }
                at += size;
            }
        }

        [Fact]
        public void FramesAndToneMakeAnMp4WithAnH264AndAnAudioTrack()
        {
            string path = TestFiles.NewPath(".mp4");
            using (VideoFileMaker maker = new VideoFileMaker())
            {
                maker.Initialize(path, 320, 240, 10, 44100, 2);
                byte[] tone = TestFiles.Tone(44100, 2, 2);
                for (int i = 0; i < 20; i++)
                {
                    maker.AddVideoFrame(Frame(i));
                    // A twentieth of two seconds each: 352800 / 20 = 17640 bytes, 0.1 s per frame
                    // at 10 fps.
                    maker.AddAudioFrame(new ArraySegment<byte>(tone, i * tone.Length / 20, tone.Length / 20).ToArray());
                }
                // Waits until the queued frames are written, so the count is final.
                maker.Flush();
                Assert.Equal(20, maker.ProcessedVideoFrameCount);
            }
            Dictionary<string, int> tracks = Tracks(path);
            Assert.Equal(20, tracks["avc1"]);
            // 88200 samples in frames of 1024 is about 86.1, plus encoder delay.
            Assert.InRange(tracks["mp4a"], 86, 90);
        }

        [Fact]
        public void AFullQueueDropsItsOldestFrame()
        {
            using (VideoFileMaker maker = new VideoFileMaker())
            {
                maker.Initialize(TestFiles.NewPath(".mp4"), VideoCodecType.H264, 320, 240, 10, VideoQuality.Middle, AudioCodecType.MP3, 44100, 1, false);
                // Forty frames added at once against a queue of two forces drops.
                maker.VideoQueueSize = 2;
                Bitmap[] frames = new Bitmap[40];
                for (int i = 0; i < frames.Length; i++)
                {
                    maker.AddVideoFrame(frames[i] = Frame(i));
                }
                maker.Close(true);
                long dropped = frames.Length - maker.ProcessedVideoFrameCount;
                Assert.True(dropped > 0);
                Assert.Equal(0, maker.ToBeProcessedVideoFrameCount);
                Assert.Equal(2, maker.VideoQueueSize);
                // The maker disposes the frames it takes; GDI+ throws ArgumentException on a
                // disposed Bitmap.
                Assert.Throws<ArgumentException>(() => frames[frames.Length - 1].Width);
                // Frames missing from the processed count must match the target's own drop count.
                Assert.Equal(dropped, maker.Target.DroppedCount);
            }
        }

        [Fact]
        public void CloseWithoutWaitingDropsTheQueueAndWaitingWritesIt()
        {
            // Same input both ways; only the Close argument differs.
            foreach (bool wait in new[] { true, false })
            {
                using (VideoFileMaker maker = new VideoFileMaker())
                {
                    maker.Initialize(TestFiles.NewPath(".mp4"), 640, 480, 25, VideoQuality.Low, 8000, 1, false);
                    // Room for all 50 frames, so nothing is dropped while adding.
                    maker.VideoQueueSize = 50;
                    for (int i = 0; i < 50; i++)
                    {
                        maker.AddVideoFrame(new Bitmap(Frame(i), 640, 480));
                    }
                    // Either way the queue ends empty; without waiting the frames left are
                    // discarded.
                    maker.Close(wait);
                    Assert.Equal(0, maker.ToBeProcessedVideoFrameCount);
                    if (wait)
                    {
                        Assert.Equal(50, maker.ProcessedVideoFrameCount);
                    }
                    else
                    {
                        Assert.True(maker.ProcessedVideoFrameCount < 50);
                    }
                }
            }
        }

        [Fact]
        public void AMuxerDisposedWithoutCloseFinishesItsFile()
        {
            string path = TestFiles.NewPath(".mp4");
            Mp4Muxing.Mp4Muxer muxer = new Mp4Muxing.Mp4Muxer();
            muxer.SetAudioFormat(0x6B, null);
            muxer.CreateOutput(path, 320, 240, 10, 44100, 1, true);
            // Dispose without CreateOutput's matching close still writes the moov box.
            muxer.Dispose();
            Assert.Contains("moov", Encoding.ASCII.GetString(File.ReadAllBytes(path)));
        }

        [Fact]
        public void AFrameThatCannotBeEncodedRaisesWriteErrorOccured()
        {
            List<string> errors = new List<string>();
            using (VideoFileMaker maker = new VideoFileMaker())
            {
                maker.WriteErrorOccured += errors.Add;
                maker.Initialize(TestFiles.NewPath(".mp4"), 320, 240, 10, 44100, 2);
                Bitmap disposed = Frame(0);
                disposed.Dispose();
                // A disposed bitmap cannot be encoded.
                maker.AddVideoFrame(disposed);
                // Makes the frame get processed so its error is raised before the count is
                // checked.
                maker.Flush();
            }
            // Reported once through the event, not thrown.
            Assert.Single(errors);
        }
    }
}
