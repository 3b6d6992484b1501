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
        [Fact]
        public void SamplesFromTheHostArriveWhileStartedAndNotOnceStopped()
        {
            byte[] sample = new byte[4 * 2 * 3];
            new Random(7).NextBytes(sample);
            IntPtr buffer = Marshal.AllocHGlobal(sample.Length);
            try
            {
                Marshal.Copy(sample, 0, buffer, sample.Length);
                FrameGrabber grabber = new FrameGrabber(new Size(4, 2), 3);
                List<byte[]> frames = new List<byte[]>();
                grabber.FrameReceived += frames.Add;
                grabber.Start();
                grabber.SampleCB(0, buffer);
                grabber.Stop();
                grabber.SampleCB(0.04, buffer);
                Assert.Equal(sample, Assert.Single(frames));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
