using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using ESBasic;
using ScreenCapture;

namespace DesktopCapture.Engine
{
    /// <summary>
    /// Base of the screen region capturer.
    /// </summary>
    internal abstract class CaptureBase
    {
    }

    /// <summary>
    /// Screen bounds for DesktopVideoCapturer: Selector selects screen N, whose bounds
    /// in desktop coordinates become SelectedArea; N naming no screen selects the whole
    /// desktop, and so does a selected screen of no size.
    /// </summary>
    internal static class ScreenBounds
    {
        internal class ScreenSelector
        {
            public void Select(int screenIndex)
            {
                Screen[] screens = Screen.AllScreens;
                SelectedArea = new ScreenArea(screenIndex >= 0 && screenIndex < screens.Length ? screens[screenIndex].Bounds : SystemInformation.VirtualScreen);
            }
        }

        internal class ScreenArea
        {
            public readonly Rectangle Bounds;

            public ScreenArea(Rectangle bounds)
            {
                Bounds = bounds;
            }

            public Size Size => Bounds.Size;
        }

        internal static class AreaRules
        {
            /// <summary>Whether a screen of this size can be captured.</summary>
            public static bool CanCapture(Size size)
            {
                return size.Width > 0 && size.Height > 0;
            }

            /// <summary>The screen index to select instead of an area that cannot be captured.</summary>
            public static int FallbackIndex(ScreenArea area, int fallbackIndex)
            {
                return fallbackIndex;
            }

            /// <summary>The index that selects the whole desktop.</summary>
            public static int WholeDesktopIndex(ScreenSelector selector, bool isEmpty)
            {
                return isEmpty ? -1 : 0;
            }
        }

        internal static readonly ScreenSelector Selector = new ScreenSelector();

        internal static ScreenArea SelectedArea;

        internal static void Initialize() { }

        internal static void GetBounds(ScreenArea area, out Rectangle rect)
        {
            rect = area.Bounds;
        }
    }

    /// <summary>
    /// The capture loop: every 1000/frameRate ms it captures the region, scales it to the zoom
    /// size when one is set, and raises ImageCaptured with the image; a failure raises CaptureFailed.
    /// </summary>
    internal class CaptureLoop : IDisposable
    {
        private readonly ScreenRegionCapturer capturer;
        private readonly int interval;
        private readonly Size? zoomSize;
        private System.Threading.Timer timer;
        private int busy;

        public event CbGeneric<object> ImageCaptured;

        public event CbGeneric<Exception> CaptureFailed;

        public CaptureLoop(ScreenRegionCapturer capturer, int frameRate, Size? zoomSize)
        {
            this.capturer = capturer;
            interval = 1000 / frameRate;
            this.zoomSize = zoomSize;
        }

        public void Start()
        {
            busy = 0;
            timer = new System.Threading.Timer(Tick, null, 0, interval);
        }

        private void Tick(object state)
        {
            // A tick that comes while the previous one still captures is skipped.
            if (Interlocked.Exchange(ref busy, 1) == 1)
            {
                return;
            }
            try
            {
                Bitmap image = capturer.CaptureFrame();
                if (zoomSize != null && zoomSize.Value != image.Size)
                {
                    Bitmap zoomed = new Bitmap(zoomSize.Value.Width, zoomSize.Value.Height);
                    using (Graphics g = Graphics.FromImage(zoomed))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                        g.DrawImage(image, new Rectangle(Point.Empty, zoomSize.Value));
                    }
                    image.Dispose();
                    image = zoomed;
                }
                ImageCaptured?.Invoke(image);
            }
            catch (Exception ex)
            {
                CaptureFailed?.Invoke(ex);
            }
            finally
            {
                busy = 0;
            }
        }

        /// <summary>
        /// Returns once no tick runs any more.
        /// </summary>
        public void Stop()
        {
            if (timer == null)
            {
                return;
            }
            timer.Dispose();
            timer = null;
            // Taking the busy flag waits for a tick under way and keeps every later one out.
            while (Interlocked.CompareExchange(ref busy, 1, 0) != 0)
            {
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// The cursor reader: the mouse position on the desktop and the cursor's hot spot.
    /// </summary>
    internal static class MouseCursor
    {
        internal static class Reader
        {
            public static void GetPosition(int width, int height, out Point position, out Point hotSpot)
            {
                position = Cursor.Position;
                hotSpot = Point.Empty;
            }
        }
    }

    /// <summary>
    /// The cursor painter: an arrow of the given colour whose tip (the hot spot) is at the position.
    /// </summary>
    internal static class CursorPainter
    {
        public static void DrawCursor(IntPtr hdc, IntPtr bitmapHandle, int color, bool outlineOnly, Point position, Point hotSpot)
        {
            int x = position.X - hotSpot.X;
            int y = position.Y - hotSpot.Y;
            Point[] arrow = { new Point(x, y), new Point(x, y + 16), new Point(x + 4, y + 12), new Point(x + 8, y + 19), new Point(x + 10, y + 18), new Point(x + 6, y + 11), new Point(x + 11, y + 11) };
            using (Graphics g = Graphics.FromHdc(hdc))
            using (Brush brush = new SolidBrush(Color.FromArgb(color)))
            {
                if (outlineOnly)
                {
                    g.DrawPolygon(Pens.Black, arrow);
                }
                else
                {
                    g.FillPolygon(brush, arrow);
                }
            }
        }
    }
}
