using System;
using System.Drawing;
using FrameSinking;

namespace Telrorix.MFile
{
    /// <summary>
    /// Common base for makers. It holds the sink, the video queue figures and the write-error
    /// event.
    /// </summary>
    public class BaseMaker : IDisposable
    {
        internal FrameSink Target;
        internal bool autoDisposeVideoFrame = true;
        int videoQueueSize = 100;
        CbGeneric<string> writeErrorOccured;

        /// <summary>
        /// Video frames which has been processed.
        /// </summary>
        public long ProcessedVideoFrameCount
        {
            get
            {
                return Target == null ? 0 : Target.ProcessedCount;
            }
        }

        /// <summary>
        /// Video frames which is waiting in the queue to be processed.
        /// </summary>
        public long ToBeProcessedVideoFrameCount
        {
            get
            {
                return Target == null ? 0 : Target.PendingCount;
            }
        }

        /// <summary>
        /// The max size of video queue.
        /// </summary>
        public int VideoQueueSize
        {
            get
            {
                return Target == null ? videoQueueSize : Target.QueueCapacity;
            }
            set
            {
                videoQueueSize = value;
                if (Target != null)
                {
                    Target.QueueCapacity = value;
                }
            }
        }

        /// <summary>
        /// Writting file error occured.
        /// </summary>
        public event CbGeneric<string> WriteErrorOccured
        {
            add
            {
                writeErrorOccured += value;
            }
            remove
            {
                writeErrorOccured -= value;
            }
        }

        internal void RaiseWriteError(string message)
        {
            writeErrorOccured?.Invoke(message);
        }

        /// <summary>
        /// Normalises the settings where the encoder needs it (4:2:0 video takes an even width
        /// and height), then gives them back through the ref parameters and info.
        /// </summary>
        internal void CreatePreInitialize(string filePath, ref int videoWidth, ref int videoHeight, ref int videoFrameRate, VideoQuality videoQuality, ref int audioSampleRate, ref int audioChannelCount, out VideoFileMakerInfo info, bool autoSyncToAudio)
        {
            videoWidth &= ~1;
            videoHeight &= ~1;
            info = new VideoFileMakerInfo
            {
                FilePath = filePath,
                VideoWidth = videoWidth,
                VideoHeight = videoHeight,
                VideoFrameRate = videoFrameRate,
                VideoQuality = videoQuality,
                AudioSampleRate = audioSampleRate,
                AudioChannelCount = audioChannelCount,
                AutoSyncToAudio = autoSyncToAudio
            };
        }

        /// <summary>
        /// Opens the encoders and the file. The codecs are as FrameSink describes.
        /// </summary>
        internal void Initialize(VideoFileMakerInfo info, VideoCodecType videoCodec, AudioCodecType audioCodec)
        {
            Target = new FrameSink(info, videoCodec, audioCodec, videoQueueSize, RaiseWriteError) { AutoDispose = autoDisposeVideoFrame };
        }

        /// <summary>
        /// A null timeStamp times the frame by the frame rate, or by the audio written so far when
        /// the maker syncs to audio; a value is the frame's offset in the source.
        /// </summary>
        internal void AddVideoFrame(Bitmap frame, TimeSpan? timeStamp)
        {
            Target.AddVideoFrame(frame, timeStamp);
        }

        internal void AddAudioFrame(byte[] audioframe)
        {
            Target.AddAudioFrame(audioframe);
        }

        /// <summary>
        /// Waits for the queued frames, writes out everything still held and finishes the file.
        /// </summary>
        internal void Flush()
        {
            Target.Close(true);
        }

        /// <summary>
        /// True waits until the queued frames are written; false drops them. Either way the file
        /// is finished.
        /// </summary>
        public virtual void Close(bool waitFinished)
        {
            Target?.Close(waitFinished);
        }
        /// <summary>
        /// Dispose does not call Close.
        /// </summary>
        public void Dispose()
        {
            Target?.Dispose();
            ReleaseOutput();
        }

        /// <summary>
        /// Releases what a derived maker opened itself, when it is disposed.
        /// </summary>
        internal virtual void ReleaseOutput()
        {
        }
    }
}
