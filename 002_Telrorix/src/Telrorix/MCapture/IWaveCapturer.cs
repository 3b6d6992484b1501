using ESBasic;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents  audiocapturer derived from system wavefile. Only used internal.
    /// </summary>
    public interface IWaveCapturer
    {
        /// <summary>
        /// Occurs when [audio captured].
        /// </summary>
        event CbGeneric<byte[]> AudioCaptured;
    }
}
