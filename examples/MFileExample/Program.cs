using System;
using System.Drawing;
using Telrorix.MFile;

// Writes two seconds of coloured frames with a 440 Hz tone to an MP4, and the tone to a WAV.
// Usage: mono MFileExample.exe out.mp4 out.wav
class Program
{
    static void Main(string[] args)
    {
        // A tenth of a second of 16-bit stereo at 44100 Hz: 44100 * 2 channels * 2 bytes / 10 =
        // 17640 bytes, one block per frame at 10 fps.
        byte[] tone = new byte[44100 * 2 * 2 / 10];
        for (int i = 0; i < tone.Length / 4; i++)
        {
            // 0.1 s of 440 Hz is exactly 44 cycles, so repeating the same block keeps the wave
            // continuous.
            short value = (short)(Math.Sin(2 * Math.PI * 440 * i / 44100) * 10000);
            BitConverter.GetBytes(value).CopyTo(tone, i * 4);
            // The same value goes to both channels: left at i * 4, right at i * 2 + 2 bytes on.
            BitConverter.GetBytes(value).CopyTo(tone, i * 4 + 2);
        }
        using (VideoFileMaker video = new VideoFileMaker())
        using (AudioFileMaker audio = new AudioFileMaker())
        {
            video.Initialize(args[0], 320, 240, 10, 44100, 2);
            audio.Initialize(args[1], 44100, 2);
            for (int i = 0; i < 20; i++)
            {
                Bitmap frame = new Bitmap(320, 240);
                using (Graphics g = Graphics.FromImage(frame))
                {
                    g.Clear(Color.FromArgb(i * 12, 80, 255 - i * 12));
                }
                video.AddVideoFrame(frame);
                video.AddAudioFrame(tone);
                audio.AddAudioFrame(tone);
            }
            video.Close(true);
            audio.Close(true);
        }
        Console.WriteLine("wrote " + args[0] + " and " + args[1]);
    }
}
