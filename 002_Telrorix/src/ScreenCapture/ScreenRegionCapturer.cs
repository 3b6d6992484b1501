using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DesktopCapture.Engine;

namespace ScreenCapture
{
	/// <summary>
	/// Copies a fixed rectangle of the desktop into a new Bitmap per call; the desktop DC is
	/// fetched once and kept until Dispose.
	/// </summary>
	internal class ScreenRegionCapturer : CaptureBase, IDisposable
	{
		private bool captureCursor;

		private object syncLock;

		private Rectangle captureRegion;

		private IntPtr desktopDc;

		private IntPtr desktopWindow;

		private IntPtr bitmapHandle;

		private IntPtr memoryDc;

		[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
		private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSource, int xSource, int ySource, CopyPixelOperation operation);

		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hdc);

		[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
		private static extern IntPtr DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		private static extern IntPtr DeleteObject(IntPtr handle);

		[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
		private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

		[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
		private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll", EntryPoint = "SelectObject")]
		private static extern IntPtr SelectObject(IntPtr hdc, IntPtr handle);

		[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
		private static extern IntPtr GetDesktopWindow();

		[DllImport("user32.dll", EntryPoint = "GetWindowDC")]
		private static extern IntPtr GetWindowDC(IntPtr hWnd);

		public Size VideoSize => captureRegion.Size;

		public ScreenRegionCapturer(Rectangle region, bool showCursor)
		{
			captureCursor = showCursor;
			captureRegion = region;
		}

		public Bitmap CaptureFrame()
		{
			// The lock object is created lazily and unguarded, so two first calls racing here can
			// each lock a different object.
			if (syncLock == null)
			{
				syncLock = new Object();
			}
			Bitmap bitmap;
			lock (syncLock)
			{
				// The desktop window DC is obtained on first capture and reused for every later
				// frame.
				if (desktopDc == IntPtr.Zero)
				{
					desktopWindow = GetDesktopWindow();
					desktopDc = GetWindowDC(desktopWindow);
				}
				// The caller owns the returned Bitmap and must dispose it; a new one is allocated
				// per frame.
				Bitmap frame = new Bitmap(captureRegion.Width, captureRegion.Height);
				Graphics graphics = Graphics.FromImage(frame);
				IntPtr hdc = graphics.GetHdc();
				// Region Left/Top are desktop coordinates, so a region on a secondary screen may
				// have negative offsets.
				BitBlt(hdc, 0, 0, captureRegion.Width, captureRegion.Height, desktopDc, captureRegion.Left, captureRegion.Top, CopyPixelOperation.SourceCopy);
				if (captureCursor)
				{
					MouseCursor.Reader.GetPosition(captureRegion.Width, captureRegion.Height, out Point cursorPosition, out Point hotSpot);
					CursorPainter.DrawCursor(hdc, bitmapHandle, Color.Red.ToArgb(), false, cursorPosition, hotSpot);
				}
				// The HDC must be released before the Graphics is disposed or the Bitmap is used
				// elsewhere.
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
				bitmap = frame;
			}
			return bitmap;
		}

		/// <summary>
		/// Handles never created are still IntPtr.Zero here.
		/// </summary>
		public void Dispose()
		{
			DeleteObject(bitmapHandle);
			DeleteDC(memoryDc);
			ReleaseDC(desktopWindow, desktopDc);
		}
	}
}
