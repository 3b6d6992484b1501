using System;
using System.Drawing;
using System.Threading;
using ESBasic;
using Telrorix.MCapture;
using ScreenCapture;
using pvFKFE7sYVMwNkASoMm;

namespace DesktopCapture
{
	public class DesktopVideoCapturer : IDesktopCapturer, IVideoCapturer, ICapturer, IDisposable
	{
		private object context;

		private object regionCapturer;

		private object runningToken;

		private object captureEngine;

		private int frameRate = 10;

		private Size? zoomSize;

		public event CbGeneric<Bitmap> ImageCaptured;

		public event CbGeneric<Exception> CaptureError;

		private object syncLock;

		public int Framerate => frameRate;

		public Size? ZoomSize
		{
			get
			{
				return zoomSize;
			}
			set
			{
				zoomSize = value;
			}
		}

		/// <summary>
		/// Capturing is represented by a non-null token; Stop sets it back to null.
		/// </summary>
		public bool IsCapturing => runningToken != null;

		public Size VideoSize => ((ScreenRegionCapturer)regionCapturer).VideoSize;

		public DesktopVideoCapturer(int screenIndex, bool showCursor)
		{
			syncLock = new object();
			InitializeCapturer(GetCaptureRegion(screenIndex), showCursor);
		}

		public DesktopVideoCapturer(int screenIndex, bool showCursor, Rectangle? captureRect)
		{
			syncLock = new object();
			// An explicit rectangle overrides the screen index entirely.
			InitializeCapturer(captureRect ?? GetCaptureRegion(screenIndex), showCursor);
		}

		public DesktopVideoCapturer(int screenIndex, bool showCursor, int zoomLength)
		{
			syncLock = new object();
			// A single length gives a square zoom size.
			zoomSize = new Size(zoomLength, zoomLength);
			InitializeCapturer(GetCaptureRegion(screenIndex), showCursor);
		}

		private Rectangle GetCaptureRegion(int screenIndex)
		{
			OOuyfbfZRS3k0MswT9x.atYcHRfPTieSPLRgDuer();
			OOuyfbfZRS3k0MswT9x.r81cd5fuUT9AoVlfB09.nFTb6gfrNR(screenIndex);
			if (OOuyfbfZRS3k0MswT9x.KWHOA0fz9DxDd2Cp99A != null && !OOuyfbfZRS3k0MswT9x.O595unfoO7IxFxqm3Hi.cQ3kG3CF7t9rGN714fBK(OOuyfbfZRS3k0MswT9x.KWHOA0fz9DxDd2Cp99A.Size))
			{
				OOuyfbfZRS3k0MswT9x.r81cd5fuUT9AoVlfB09.nFTb6gfrNR(OOuyfbfZRS3k0MswT9x.O595unfoO7IxFxqm3Hi.sqGRdYCFfwMuYXDZEyEL(OOuyfbfZRS3k0MswT9x.KWHOA0fz9DxDd2Cp99A, OOuyfbfZRS3k0MswT9x.O595unfoO7IxFxqm3Hi.MaVAdbCFRHfXEciVqMtl(OOuyfbfZRS3k0MswT9x.r81cd5fuUT9AoVlfB09, isEmpty: true)));
			}
			OOuyfbfZRS3k0MswT9x.udH2gqPsXMR9sQjDGtE(OOuyfbfZRS3k0MswT9x.KWHOA0fz9DxDd2Cp99A, out Rectangle rect);
			return rect;
		}

		private void InitializeCapturer(Rectangle region, bool showCursor)
		{
			OOuyfbfZRS3k0MswT9x.atYcHRfPTieSPLRgDuer();
			regionCapturer = new ScreenRegionCapturer(region, showCursor);
		}

		public void Start()
		{
			if (runningToken != null)
			{
				// Waits 500 ms for a concurrent Stop to finish before deciding the capturer is
				// already running.
				Thread.Sleep(500);
			}
			if (runningToken != null)
			{
				return;
			}
			lock (syncLock)
			{
				if (runningToken != null)
				{
					return;
				}
				// A new token per start means a late frame from an earlier run locks a token no
				// longer current, and the recheck below drops it.
				runningToken = new object();
				// Frame rate and zoom size are read only here, so changing ZoomSize while running
				// takes effect on the next Start.
				captureEngine = new hNPFOV7bAB5CdPX1AHu(regionCapturer, frameRate, zoomSize);
				((hNPFOV7bAB5CdPX1AHu)captureEngine).QQT6mNgkrD += OnImageCaptured;
				((hNPFOV7bAB5CdPX1AHu)captureEngine).CaptureFailed += ex => CaptureError?.Invoke(ex);
				((hNPFOV7bAB5CdPX1AHu)captureEngine).Start();
			}
		}

		public void Stop()
		{
			if (runningToken != null)
			{
				lock (syncLock)
				{
					if (runningToken != null)
					{
						((hNPFOV7bAB5CdPX1AHu)captureEngine).Stop();
						runningToken = null;
					}
				}
			}
		}

		private void OnImageCaptured(object image)
		{
			// Reading the token once keeps the null check and the lock on the same object even if
			// Stop clears the field meanwhile.
			object running = runningToken;
			if (running == null)
			{
				return;
			}
			lock (running)
			{
				CbGeneric<Bitmap> handler = this.ImageCaptured;
				// Rechecked inside the lock so no frame is delivered after Stop has cleared the
				// token, nor once a later Start has replaced it.
				if (runningToken == running && handler != null)
				{
					handler((Bitmap)image);
				}
			}
		}

		public void Dispose()
		{
			if (captureEngine != null)
			{
				((hNPFOV7bAB5CdPX1AHu)captureEngine).Dispose();
			}
			((ScreenRegionCapturer)regionCapturer).Dispose();
		}
	}
}
