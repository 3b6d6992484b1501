using System;
using qunLkTsJZo5fLl6a7r;

namespace Telrorix.MFile
{
    /// <summary>
    /// Common base for makers. It holds the sink, the video queue figures and the write-error
    /// event.
    /// </summary>
    public class BaseMaker : IDisposable
    {
        internal FrameSink Target;

        /// <summary>
        /// Video frames which has been processed.
        /// </summary>
        public long ProcessedVideoFrameCount
        {
            get
            {
                // This getter always returns 0, whatever frames have been processed.
                return 0;
            }
        }

        /// <summary>
        /// Video frames which is waiting in the queue to be processed.
        /// </summary>
        public long ToBeProcessedVideoFrameCount
        {
            get
            {
                // Always 0 here, so it cannot be used to wait for the queue to drain.
                return 0;
            }
        }

        /// <summary>
        /// The max size of video queue.
        /// </summary>
        public int VideoQueueSize
        {
            get
            {
                return 0;
            }
            // The setter stores nothing. VideoQueueSize still reads 0 after any assignment.
            set
            {
            }
        }

        /// <summary>
        /// Writting file error occured.
        /// </summary>
        public event CbGeneric1<string> WriteErrorOccured
        {
            // Handlers are not kept, so subscribers never receive a write-error message.
            add
            {
            }
            remove
            {
            }
        }

        public virtual void Close(bool waitFinished)
        {
        }
        /// <summary>
        /// Dispose does not call Close.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
