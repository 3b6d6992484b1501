using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DesktopCapture;
using DisplaySettings;
using Xunit;

namespace Telrorix.Tests.MCapture
{
    public class DesktopCapturerTests
    {
        /// <summary>Starts the capturer and pumps the window's messages until a frame comes.</summary>
        private static Bitmap FirstFrame(DesktopVideoCapturer capturer)
        {
            Bitmap frame = null;
            capturer.ImageCaptured += image => { if (frame == null) frame = image; };
            capturer.Start();
            // At most about two seconds (200 x 10 ms); the frame stays null if nothing arrived.
            for (int i = 0; i < 200 && frame == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            capturer.Stop();
            // Disposed here, so every call needs a capturer of its own.
            capturer.Dispose();
            return frame;
        }

        [Fact]
        public void FramesShowTheWindowAndTheCursorOnScreenAndZoomToTheirSize()
        {
            using (Form form = new Form { BackColor = Color.Lime, FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 200, 150) })
            {
                form.Show();
                // Half a second of message pumping so the lime form is painted before anything is
                // captured.
                for (int i = 0; i < 50; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // The region 120..183 x 120..167 lies inside the form's 100..299 x 100..249, so
                // both corner pixels are lime.
                Bitmap frame = FirstFrame(new DesktopVideoCapturer(0, false, new Rectangle(120, 120, 64, 48)));
                Assert.Equal(new Size(64, 48), frame.Size);
                Assert.Equal(Color.Lime.ToArgb(), frame.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), frame.GetPixel(63, 47).ToArgb());

                Bitmap zoomed = FirstFrame(new DesktopVideoCapturer(0, true, 32));
                Assert.Equal(new Size(32, 32), zoomed.Size);

                Bitmap screen = FirstFrame(new DesktopVideoCapturer(0, true));
                // The cursor position is read as frame coordinates, so the capture must start at
                // the screen's origin.
                Point tip = Cursor.Position;
                // Expects the drawn cursor to be red one pixel right of and four below its tip.
                Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(tip.X + 1, tip.Y + 4).ToArgb());
            }
        }

        [Fact]
        public void TheScreenSizeIsAmongTheDisplayModes()
        {
            Size screen = Screen.PrimaryScreen.Bounds.Size;
            // The current size must be one of the listed modes and equal the current mode.
            Assert.Contains(DisplaySettingsNative.GetAllModes(), mode => mode.PelsWidth == screen.Width && mode.PelsHeight == screen.Height);
            DisplaySettingsNative.DeviceMode current = DisplaySettingsNative.GetCurrentMode();
            Assert.Equal(screen, new Size(current.PelsWidth, current.PelsHeight));
        }
    }
}
