using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Capture.Callbacks;
using Xunit;

namespace Telrorix.Tests.MCapture
{
    public class FrameGrabberTests
    {
        /// <summary>A media sample as the DirectShow host hands it: its buffer is elsewhere.</summary>
        private class MediaSample : Telrorix.MCapture.Engine.DShow.Core.IMediaSample
        {
            /// <summary>
            /// Unmanaged memory from AllocHGlobal, freed in the finally.
            /// </summary>
            public IntPtr Buffer;

            public int GetPointer(out IntPtr ppBuffer)
            {
                ppBuffer = Buffer;
                return 0;
            }
        }

        [Fact]
        public void SamplesFromTheHostArriveWhileStartedAndNotOnceStopped()
        {
            // 4 x 2 pixels times the 3 passed to FrameGrabber: 24 bytes.
            byte[] sample = new byte[4 * 2 * 3];
            // A fixed seed keeps the bytes the same on every run.
            new Random(7).NextBytes(sample);
            MediaSample mediaSample = new MediaSample { Buffer = Marshal.AllocHGlobal(sample.Length) };
            // A COM pointer as the host would pass it to SampleCB; released in the finally.
            IntPtr pSample = Marshal.GetComInterfaceForObject(mediaSample, typeof(Telrorix.MCapture.Engine.DShow.Core.IMediaSample));
            try
            {
                Marshal.Copy(sample, 0, mediaSample.Buffer, sample.Length);
                FrameGrabber grabber = new FrameGrabber(new Size(4, 2), 3);
                List<byte[]> frames = new List<byte[]>();
                grabber.FrameReceived += frames.Add;
                grabber.Start();
                grabber.SampleCB(0, pSample);
                grabber.Stop();
                // Arrives after Stop and must add nothing, so exactly one frame is collected.
                grabber.SampleCB(0.04, pSample);
                Assert.Equal(sample, Assert.Single(frames));
            }
            finally
            {
                Marshal.Release(pSample);
                Marshal.FreeHGlobal(mediaSample.Buffer);
            }
        }
    }
}
