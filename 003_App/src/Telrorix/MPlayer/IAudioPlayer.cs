using System;

namespace Telrorix.MPlayer
{
    /// <summary>
    /// A speaker that plays the 16-bit PCM it is given, in 10 ms frames.
    /// </summary>
    public interface IAudioPlayer : IDisposable
    {
        /// <summary>The 10 ms frames waiting to be played.</summary>
        int FrameCountInQueue { get; }

        /// <summary>Queues PCM for playing; what the queue has no room for is dropped.</summary>
        void Play(byte[] bytes);

        /// <summary>Drops everything queued.</summary>
        void Clear();
    }
}
