namespace Recording
{
    internal interface IWaveRecorder : System.IDisposable
    {
        /// <summary>
        /// WaveFormat is read-only here; the format changes only through SetWaveFormat.
        /// </summary>
        NAudio.Wave.WaveFormat WaveFormat { get; }
        void SetWaveFormat(NAudio.Wave.WaveFormat waveFormat);
        void StartRecording();
        void StopRecording();
        event System.EventHandler<NAudio.Wave.WaveInEventArgs> DataAvailable;
        event System.EventHandler<NAudio.Wave.StoppedEventArgs> RecordingStopped;
    }
}
