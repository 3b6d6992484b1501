using ESBasic;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the soundcard capturer.
    /// </summary>
    public interface ISoundcardCapturer : IAudioCapturer
    {
        /// <summary>
        /// Occurs when [audio captured].
        /// </summary>
        event CbGeneric<byte[]> AudioCaptured;
    }
}
