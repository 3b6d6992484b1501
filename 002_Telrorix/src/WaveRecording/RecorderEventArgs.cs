using System;

namespace WaveRecording
{
    /// <summary>
    /// Data-available args of the wave-in recorder: Buffer holds the recorded bytes.
    /// </summary>
    internal class ExceptionEventArgs : EventArgs
    {
        public byte[] Buffer;
    }

    /// <summary>
    /// Stopped args of the wave-in recorder: Exception holds the exception, null on a normal stop.
    /// </summary>
    internal class RecordingStoppedEventArgs : EventArgs
    {
        public Exception Exception;
    }
}
