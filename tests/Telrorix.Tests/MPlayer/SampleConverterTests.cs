using System;
using System.Runtime.InteropServices;
using AudioFormats;
using AudioSampleConversion;
using NAudio.Wave;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    public class SampleConverterTests
    {
        /// <summary>Runs the writer chosen for the input format on pinned input and channel buffers.</summary>
        private static void Convert(WaveFormat format, SampleEncoding encoding, Array input, Array left, Array right)
        {
            // Pinning keeps the addresses handed to the writer fixed while it runs.
            GCHandle[] handles = { GCHandle.Alloc(input, GCHandleType.Pinned), GCHandle.Alloc(left, GCHandleType.Pinned), GCHandle.Alloc(right, GCHandleType.Pinned) };
            try
            {
                SampleWriter writer = SampleConverter.SelectSampleWriter(format, encoding);
                // Input is interleaved stereo, so the frame count is half the element count: four
                // shorts give two frames.
                writer(handles[0].AddrOfPinnedObject(), new[] { handles[1].AddrOfPinnedObject(), handles[2].AddrOfPinnedObject() }, 2, input.Length / 2);
            }
            finally
            {
                // Handles are freed in finally, so a throwing writer still releases every pin.
                foreach (GCHandle handle in handles)
                {
                    handle.Free();
                }
            }
        }

        [Fact]
        public void StereoInputSplitsIntoItsChannels()
        {
            short[] left = new short[2], right = new short[2];
            Convert(new WaveFormat(8000, 16, 2), SampleEncoding.Int16, new short[] { 1, -2, 3, -4 }, left, right);
            Assert.Equal(new short[] { 1, 3 }, left);
            Assert.Equal(new short[] { -2, -4 }, right);

            int[] wideLeft = new int[2], wideRight = new int[2];
            Convert(new WaveFormat(8000, 16, 2), SampleEncoding.Int32, new short[] { 1, -2, 3, -4 }, wideLeft, wideRight);
            // Int32 output shifts each 16-bit sample left by 16, so 1 becomes 65536.
            Assert.Equal(new[] { 1 << 16, 3 << 16 }, wideLeft);
            Assert.Equal(new[] { -2 << 16, -4 << 16 }, wideRight);
        }

        [Fact]
        public void FloatInputIsScaledAndClampedAtFullScale()
        {
            short[] left = new short[2], right = new short[2];
            Convert(new WaveFormat(8000, 32, 2), SampleEncoding.Int16, new float[] { 0.5f, -2f, 1.5f, -0.5f }, left, right);
            // 0.5 × 32767 = 16383.5, which truncates to 16383. 1.5 clamps to 32767, and -2 clamps
            // to -32767 rather than -32768.
            Assert.Equal(new short[] { 16383, 32767 }, left);
            Assert.Equal(new short[] { -32767, -16383 }, right);

            byte[] left24 = new byte[3], right24 = new byte[3];
            Convert(new WaveFormat(8000, 32, 2), SampleEncoding.Int24, new float[] { 1f, -3f }, left24, right24);
            // The 24-bit output is little-endian. 1f gives 0x7FFFFF, and -3f clamps to -0x7FFFFF,
            // which is 0x800001.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0x7F }, left24);
            Assert.Equal(new byte[] { 0x01, 0x00, 0x80 }, right24);
        }

        [Fact]
        public void SixteenBitInputIsRejectedForFloatAndTwentyFourBitOutput()
        {
            Assert.Throws<ArgumentException>(() => SampleConverter.SelectSampleWriter(new WaveFormat(8000, 16, 2), SampleEncoding.Int24));
            Assert.Throws<ArgumentException>(() => SampleConverter.SelectSampleWriter(new WaveFormat(8000, 16, 2), SampleEncoding.Float));
            // An 8-bit input gives a null writer instead of an exception.
            Assert.Null(SampleConverter.SelectSampleWriter(new WaveFormat(8000, 8, 2), SampleEncoding.Int16));
        }
    }
}
