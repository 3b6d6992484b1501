using BinaryFrameWriting;

namespace Telrorix.MFile
{
    /// <summary>
    /// Writes audio frames through a BinaryFrameWriter, with close handling shared via BaseMaker.
    /// </summary>
    public class AudioFileMaker : BaseMaker
    {
        BinaryFrameWriter writer;

        /// <summary>
        /// Codec, sample rate and channel count all apply to the file at filePath.
        /// </summary>
        public void Initialize(string filePath, AudioCodecType audioCodec, int audioSampleRate, int audioChannelCount)
        {
        }

        public void Initialize(string filePath, int audioSampleRate, int audioChannelCount)
        {
        }

        public void AddAudioFrame(byte[] audioframe)
        {
        }

        /// <summary>
        /// waitFinished comes from the base Close signature, so callers can close through a
        /// BaseMaker reference.
        /// </summary>
        public override void Close(bool waitFinished)
        {
        }
    }
}
