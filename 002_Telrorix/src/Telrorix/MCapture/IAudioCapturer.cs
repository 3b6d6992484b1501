namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the audiocapturer.
    /// </summary>
    public interface IAudioCapturer : ICapturer
    {
        /// <summary>
        /// Gets the audio channelcount.
        /// </summary>
        /// <value>The channelcount.</value>
        int ChannelCount { get; }
        /// <summary>
        /// Gets the audio samplerate.
        /// </summary>
        /// <value>The samplerate.</value>
        int SampleRate { get; }
    }
}
