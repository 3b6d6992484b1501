using System;
using System.IO;

namespace Telrorix.Tests
{
    /// <summary>Temporary files and generated sound for the tests.</summary>
    internal static class TestFiles
    {
        public static string NewPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "telrorix-" + Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>16-bit PCM of a 440 Hz tone, the same on every channel.</summary>
        public static byte[] Tone(int sampleRate, int channels, double seconds)
        {
            int frames = (int)(sampleRate * seconds);
            byte[] pcm = new byte[frames * channels * 2];
            for (int i = 0; i < frames; i++)
            {
                short value = (short)(Math.Sin(2 * Math.PI * 440 * i / sampleRate) * 10000);
                for (int c = 0; c < channels; c++)
                {
                    BitConverter.GetBytes(value).CopyTo(pcm, (i * channels + c) * 2);
                }
            }
            return pcm;
        }
    }
}
