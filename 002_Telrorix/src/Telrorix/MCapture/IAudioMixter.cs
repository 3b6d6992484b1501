using System;
using ESBasic;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the audiomixter.
    /// </summary>
    public interface IAudioMixter : IDisposable
    {
        /// <summary>
        /// Gets the mixted audio channelcount.
        /// </summary>
        /// <value>The channelcount.</value>
        int ChannelCount { get; }
        /// <summary>
        /// Gets the mixted audio samplerate.
        /// </summary>
        /// <value>The samplerate.</value>
        int SampleRate { get; }
        /// <summary>
        /// Occurs when [audio mixed].
        /// </summary>
        event CbGeneric<byte[]> AudioMixed;
    }
}
