using ESBasic;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the microphone capturer.
    /// </summary>
    public interface IMicrophoneCapturer : IAudioCapturer
    {
        /// <summary>
        /// Occurs when [audio captured].
        /// </summary>
        event CbGeneric<byte[]> AudioCaptured;
    }
}
