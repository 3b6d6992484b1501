using System;
using System.Drawing;
using System.Threading;
using ESBasic;
using Telrorix.MCapture;
using ScreenCapture;
using DesktopCapture.Engine;

namespace DesktopCapture
{
	public class DesktopVideoCapturer : IDesktopCapturer, IVideoCapturer, ICapturer, IDisposable
	{
		private object context;

		private ScreenRegionCapturer regionCapturer;

		private object runningToken;

		private CaptureLoop captureEngine;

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

		public Size VideoSize => regionCapturer.VideoSize;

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
			ScreenBounds.Initialize();
			ScreenBounds.Selector.Select(screenIndex);
			if (ScreenBounds.SelectedArea != null && !ScreenBounds.AreaRules.CanCapture(ScreenBounds.SelectedArea.Size))
			{
				ScreenBounds.Selector.Select(ScreenBounds.AreaRules.FallbackIndex(ScreenBounds.SelectedArea, ScreenBounds.AreaRules.WholeDesktopIndex(ScreenBounds.Selector, isEmpty: true)));
			}
			ScreenBounds.GetBounds(ScreenBounds.SelectedArea, out Rectangle rect);
			return rect;
		}

		private void InitializeCapturer(Rectangle region, bool showCursor)
		{
			ScreenBounds.Initialize();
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
				captureEngine = new CaptureLoop(regionCapturer, frameRate, zoomSize);
				captureEngine.ImageCaptured += OnImageCaptured;
				captureEngine.CaptureFailed += ex => CaptureError?.Invoke(ex);
				captureEngine.Start();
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
						captureEngine.Stop();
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
				captureEngine.Dispose();
			}
			regionCapturer.Dispose();
		}
	}
}
