using System;
using System.Threading;
using ESBasic;
using Telrorix.MCapture;
using WaveRecording;

namespace AudioCapture
{
	public class MicrophoneCapturer : IMicrophoneCapturer, IAudioCapturer, ICapturer, IDisposable
	{
		public event CbGeneric<byte[]> AudioCaptured;

		public event CbGeneric<Exception> CaptureError;

		private WaveInRecorder waveIn;

		private int sessionId;

		private object syncLock;

		private bool isCapturing;

		private int sampleRate;

		private int channelCount;

		public bool IsCapturing => isCapturing;

		public int SampleRate => sampleRate;

		public int ChannelCount => channelCount;

		public MicrophoneCapturer(int sampleRate, int channelCount, bool option)
		{
			this.sampleRate = sampleRate;
			this.channelCount = channelCount;
			this.syncLock = new object();
		}

		public void Start()
		{
			if (isCapturing)
			{
				// A capture in progress gets a 500 ms grace period to stop before the start
				// request is dropped.
				Thread.Sleep(500);
			}
			if (isCapturing)
			{
				return;
			}
			lock (syncLock)
			{
				// Rechecked under the lock so two concurrent Start calls create only one recorder.
				if (isCapturing)
				{
					return;
				}
				// Incremented on every successful start.
				++sessionId;
				if (waveIn == null)
				{
					// Recording is always 16-bit samples at the configured rate and channel count;
					// the recorder is created once and reused across Start/Stop.
					waveIn = new WaveInRecorder(sampleRate, 16, channelCount);
					waveIn.DataAvailable += OnAudioCaptured;
					waveIn.RecordingStopped += OnCaptureError;
				}
				isCapturing = true;
				waveIn.Start();
			}
		}

		private void OnAudioCaptured(object sender, ExceptionEventArgs args)
		{
			// Copying the delegate first avoids a race with a handler unsubscribing between the
			// check and the call.
			CbGeneric<byte[]> handler = this.AudioCaptured;
			if (handler != null)
			{
				handler(args.Buffer);
			}
		}

		private void OnCaptureError(object sender, RecordingStoppedEventArgs args)
		{
			CbGeneric<Exception> handler = this.CaptureError;
			if (handler != null)
			{
				handler(args.Exception);
			}
		}

		public void Stop()
		{
			// Locked as Start is, so a Stop cannot come between Start's flag and its recorder start.
			lock (syncLock)
			{
				if (isCapturing)
				{
					isCapturing = false;
					waveIn.Stop();
				}
			}
		}

		public void Dispose()
		{
			if (waveIn != null)
			{
				waveIn.Dispose();
				waveIn = null;
			}
		}
	}
}
