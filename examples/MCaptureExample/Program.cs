using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using AudioCapture;
using DesktopCapture;

// Captures the desktop and the microphone for three seconds, printing what arrives, and saves
// the last frame. Usage: mono MCaptureExample.exe last.png
class Program
{
    static void Main(string[] args)
    {
        // Written from the capture callback; after both capturers are disposed it holds the newest
        // frame, or null if none came.
        Bitmap last = null;
        using (DesktopVideoCapturer desktop = new DesktopVideoCapturer(0, true))
        using (MicrophoneCapturer microphone = new MicrophoneCapturer(16000, 1, false))
        {
            desktop.ImageCaptured += frame => { Console.WriteLine("frame " + frame.Width + "x" + frame.Height); last = frame; };
            desktop.CaptureError += error => Console.WriteLine("desktop error: " + error.Message);
            microphone.AudioCaptured += block => Console.WriteLine("audio " + block.Length + " bytes");
            microphone.CaptureError += error => Console.WriteLine("microphone error: " + error.Message);
            desktop.Start();
            microphone.Start();
            Thread.Sleep(3000);
            microphone.Stop();
            desktop.Stop();
        }
        // Null when no frame arrived in the three seconds; then nothing is saved and args[0] is
        // never read.
        if (last != null)
        {
            last.Save(args[0], ImageFormat.Png);
            Console.WriteLine("saved " + args[0]);
        }
    }
}
