namespace Recording
{
    internal interface IWaveRecorder : System.IDisposable
    {
        /// <summary>
        /// WaveFormat is read-only here; the format changes only through SetWaveFormat.
        /// </summary>
        Callbacks2.AudioFormat WaveFormat { get; }
        void SetWaveFormat(Callbacks2.AudioFormat waveFormat);
        void StartRecording();
        void StopRecording();
        event System.EventHandler<RecordingStoppedEventArgs> DataAvailable;
        event System.EventHandler<ExceptionEventArgs> RecordingStopped;
    }
}
