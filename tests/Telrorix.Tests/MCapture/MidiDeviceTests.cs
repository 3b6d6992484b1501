using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MidiDevices;
using MidiEvents;
using Xunit;

namespace Telrorix.Tests.MCapture
{
    [Collection("winmm")]
    public class MidiDeviceTests
    {
        [Fact]
        public void MessagesFromTheKeyboardFileArriveWithRisingTimes()
        {
            string path = TestFiles.NewPath(".midi");
            // Each line is a message in hex and the time it is due; the timestamps are checked
            // against these times.
            File.WriteAllLines(path, new[] { "403C90 0", "003C80 50", "7F4090 100" });
            Environment.SetEnvironmentVariable("WINMM_MIDIIN_FILE", path);
            List<MidiEventArgs> received = new List<MidiEventArgs>();
            using (MidiDevice device = new MidiDevice(0))
            {
                device.DataReceived += (sender, e) => { lock (received) received.Add(e); };
                device.Open();
                device.Start();
                // At most about a second (100 x 10 ms).
                for (int i = 0; i < 100 && received.Count < 3; i++)
                {
                    Thread.Sleep(10);
                }
                device.Stop();
            }
            Assert.Equal(new[] { 0x403C90, 0x003C80, 0x7F4090 }, received.ConvertAll(e => e.Message().RawData).ToArray());
            Assert.True(received[1].Timestamp() >= 50 && received[2].Timestamp() >= 100);
            Assert.True(received[0].Timestamp() < received[1].Timestamp());
        }

        [Fact]
        public void GetIdNamesTheOpenDeviceAndUnregisterClosesIt()
        {
            string path = TestFiles.NewPath(".midi");
            // The second message is due at 300, after Unregister; the 400 ms sleep lets it come
            // due, so only one may arrive.
            File.WriteAllLines(path, new[] { "403C90 0", "003C80 300" });
            Environment.SetEnvironmentVariable("WINMM_MIDIIN_FILE", path);
            List<MidiEventArgs> received = new List<MidiEventArgs>();
            using (MidiDevice device = new MidiDevice(0))
            {
                device.DataReceived += (sender, e) => { lock (received) received.Add(e); };
                device.Open();
                // GetId gives back the number the device was built with.
                Assert.Equal(0, MidiDevice.GetId(device));
                device.Start();
                for (int i = 0; i < 100 && received.Count < 1; i++)
                {
                    Thread.Sleep(10);
                }
                MidiDevice.Unregister(device);
                Thread.Sleep(400);
            }
            Assert.Single(received);
        }

        [Fact]
        public void ANoSuchDeviceIsReportedByCheckResult()
        {
            using (MidiDevice device = new MidiDevice(5))
            {
                // Opening a device number with no device throws rather than returning a code.
                Assert.Throws<NAudio.MmException>(() => device.Open());
            }
        }
    }
}
