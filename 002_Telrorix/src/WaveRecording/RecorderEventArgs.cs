using System;

namespace qk8pkiMEq1xxeanNnkG
{
    /// <summary>
    /// Data-available args of the wave-in recorder: KPeqfqwZEE holds the recorded bytes.
    /// </summary>
    internal class ExceptionEventArgs : EventArgs
    {
        public byte[] KPeqfqwZEE;
    }
}

namespace XUrNTFe0SasqXK0xl9r
{
    /// <summary>
    /// Stopped args of the wave-in recorder: KPeqfqwZEE holds the exception, null on a normal stop.
    /// </summary>
    internal class RecordingStoppedEventArgs : EventArgs
    {
        public Exception KPeqfqwZEE;
    }
}

namespace Recording
{
    /// <summary>
    /// IWaveRecorder's data-available args, the role of qk8pkiMEq1xxeanNnkG.ExceptionEventArgs.
    /// </summary>
    internal class RecordingStoppedEventArgs : qk8pkiMEq1xxeanNnkG.ExceptionEventArgs
    {
    }

    /// <summary>
    /// IWaveRecorder's stopped args, the role of XUrNTFe0SasqXK0xl9r.RecordingStoppedEventArgs.
    /// </summary>
    internal class ExceptionEventArgs : XUrNTFe0SasqXK0xl9r.RecordingStoppedEventArgs
    {
    }
}

namespace Callbacks2
{
    /// <summary>
    /// IWaveRecorder's wave format: NAudio's WaveFormat.
    /// </summary>
    internal class AudioFormat : NAudio.Wave.WaveFormat
    {
        public AudioFormat(int rate, int bits, int channels) : base(rate, bits, channels)
        {
        }
    }
}
