using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AudioCapture;
using Xunit;

namespace Telrorix.Tests.MCapture
{
    /// <summary>
    /// Tests in one collection run one at a time; they all set process-wide WINMM_ variables.
    /// </summary>
    [Collection("winmm")]
    public class MicrophoneCapturerTests
    {
        [Fact]
        public void PcmFromTheMicrophoneFileArrivesUnchanged()
        {
            byte[] pcm = TestFiles.Tone(8000, 1, 0.5);
            string path = TestFiles.NewPath(".pcm");
            File.WriteAllBytes(path, pcm);
            // Points capture at this file; the variable holds for the whole process.
            Environment.SetEnvironmentVariable("WINMM_WAVEIN_FILE", path);
            List<byte> captured = new List<byte>();
            using (MicrophoneCapturer capturer = new MicrophoneCapturer(8000, 1, false))
            {
                // Blocks may arrive on another thread, so the list is locked against the
                // assertion.
                capturer.AudioCaptured += block => { lock (captured) captured.AddRange(block); };
                capturer.Start();
                // A second Start must be harmless: the bytes arrive once, not twice.
                capturer.Start();
                // At most about two seconds (100 x 20 ms).
                for (int i = 0; i < 100 && captured.Count < pcm.Length; i++)
                {
                    Thread.Sleep(20);
                }
                capturer.Stop();
                lock (captured)
                {
                    Assert.Equal(pcm, captured.ToArray());
                }
            }
        }

        [Fact]
        public void StopThenStartCapturesAgain()
        {
            string path = TestFiles.NewPath(".pcm");
            File.WriteAllBytes(path, TestFiles.Tone(8000, 1, 2));
            Environment.SetEnvironmentVariable("WINMM_WAVEIN_FILE", path);
            int received = 0;
            List<Exception> errors = new List<Exception>();
            using (MicrophoneCapturer capturer = new MicrophoneCapturer(8000, 1, false))
            {
                capturer.CaptureError += errors.Add;
                capturer.AudioCaptured += block => Interlocked.Add(ref received, block.Length);
                capturer.Start();
                Thread.Sleep(300);
                capturer.Stop();
                // Lets blocks in flight land before the snapshot, so any growth after it comes
                // from the second Start.
                Thread.Sleep(100);
                int afterStop = received;
                capturer.Start();
                Thread.Sleep(300);
                capturer.Stop();
                Assert.True(afterStop > 0);
                Assert.True(received > afterStop);
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void NoMicrophoneGivesAnErrorNotAHang()
        {
            // Null removes the variable, so there is no capture file.
            Environment.SetEnvironmentVariable("WINMM_WAVEIN_FILE", null);
            List<Exception> errors = new List<Exception>();
            using (MicrophoneCapturer capturer = new MicrophoneCapturer(8000, 1, false))
            {
                capturer.CaptureError += errors.Add;
                capturer.Start();
            }
            // The failure comes through CaptureError, once, rather than being thrown from Start.
            Assert.IsType<NAudio.MmException>(Assert.Single(errors));
        }
    }
}
