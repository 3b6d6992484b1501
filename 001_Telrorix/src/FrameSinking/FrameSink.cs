using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using BoxWriting;
using Mp3Encoding;
using Mp4Muxing;
using Queuing;
using Telrorix.MFile;
using VideoEncoding;

namespace FrameSinking
{
    /// <summary>
    /// BaseMaker's sink: the bounded video queue, a worker that encodes each queued frame to
    /// H.264, the audio encoder and the MP4 muxer. A full queue drops its oldest frame.
    /// </summary>
    internal class FrameSink : IDisposable
    {
        /// <summary>
        /// One queued frame: the bitmap and its stamp, which is null when the frame is written
        /// without one.
        /// </summary>
        private class QueuedFrame
        {
            public Bitmap Image;
            public TimeSpan? TimeStamp;
        }

        private readonly ObjectPool<QueuedFrame> queue;
        private readonly Mp4Muxer muxer = new Mp4Muxer();
        private readonly H264Encoder videoEncoder;
        private readonly IAudioEncoder audioEncoder;
        private readonly VideoFileMakerInfo info;
        private readonly CbGeneric<string> error;
        private readonly Thread worker;
        private readonly AutoResetEvent frameArrived = new AutoResetEvent(false);
        private readonly object encoding = new object();
        private volatile bool running = true;
        /// <summary>
        /// True from the worker taking a frame until it has written it. Read and written only under
        /// the encoding lock.
        /// </summary>
        private bool busy;
        private bool finished;
        private long audioBytes;
        /// <summary>
        /// Starts one tick below zero, so the first synced stamp, even zero, counts as later.
        /// </summary>
        private TimeSpan lastTimeStamp = TimeSpan.FromTicks(-1);
        internal bool AutoDispose = true;
        internal long ProcessedCount;
        internal long DroppedCount;

        /// <summary>
        /// Both VideoCodecType values write H.264, the only video track the MP4 writer offers;
        /// AAC and PcmWav (the PCM the caller gives) write AAC, MP3 writes MP3.
        /// </summary>
        public FrameSink(VideoFileMakerInfo info, VideoCodecType videoCodec, AudioCodecType audioCodec, int queueSize, CbGeneric<string> error)
        {
            this.info = info;
            this.error = error;
            queue = new ObjectPool<QueuedFrame>(queueSize);
            queue.ObjectBeDiscarded += Discarded;
            // On any failure, the encoders and muxer opened so far are disposed and the exception
            // goes on. The worker is still null then, so Dispose skips Close.
            try
            {
                videoEncoder = new H264Encoder(info.VideoWidth, info.VideoHeight, info.VideoFrameRate, (int)info.VideoQuality);
                if (audioCodec == AudioCodecType.MP3)
                {
                    audioEncoder = new Mp3Encoder(info.AudioSampleRate, info.AudioChannelCount);
                    muxer.SetAudioFormat(0x6B, null);
                }
                else
                {
                    Mp4BoxWriter aac = new Mp4BoxWriter();
                    audioEncoder = aac;
                    aac.WriteBoxHeader(info.AudioSampleRate, info.AudioChannelCount);
                    muxer.SetAudioFormat(0x40, aac.AudioSpecificConfig);
                }
                muxer.CreateOutput(info.FilePath, info.VideoWidth, info.VideoHeight, info.VideoFrameRate, info.AudioSampleRate, info.AudioChannelCount, true);
                // The SPS and PPS are written first and only once, because the encoder is set not
                // to repeat them.
                muxer.WriteVideoData(videoEncoder.Headers());
            }
            catch
            {
                Dispose();
                throw;
            }
            // A background thread, so it does not keep the process alive if Close is never called.
            worker = new Thread(Work) { IsBackground = true, Name = "FrameSink" };
            worker.Start();
        }

        public long PendingCount => queue.Count();

        public int QueueCapacity
        {
            get { return queue.Capacity(); }
            set { queue.Resize(value); }
        }

        /// <summary>
        /// Frames leave the queue either through the worker, which encodes them, or as dropped
        /// (overflow, Close without waiting).
        /// </summary>
        private void Discarded(QueuedFrame frame)
        {
            // Calls on the worker thread are not drops, because Work counts and disposes its own
            // frames.
            if (Thread.CurrentThread == worker)
            {
                return;
            }
            DroppedCount++;
            if (AutoDispose)
            {
                frame.Image.Dispose();
            }
        }

        public void AddVideoFrame(Bitmap frame, TimeSpan? timeStamp)
        {
            if (timeStamp == null && info.AutoSyncToAudio)
            {
                // The picture follows the audio written so far, as far as the audio has moved on.
                TimeSpan audio = TimeSpan.FromSeconds((double)audioBytes / (2 * info.AudioChannelCount * info.AudioSampleRate));
                // If the audio has not moved past the last stamp, the frame goes one frame period
                // later, which is 40 ms at 25 fps.
                timeStamp = audio > lastTimeStamp ? audio : lastTimeStamp + TimeSpan.FromSeconds(1.0 / info.VideoFrameRate);
            }
            if (timeStamp != null)
            {
                // Explicit stamps move lastTimeStamp too, so a later synced frame is never stamped
                // behind them.
                lastTimeStamp = timeStamp.Value;
            }
            queue.Push(new QueuedFrame { Image = frame, TimeStamp = timeStamp });
            // Wakes the worker instead of leaving it to its 20 ms timeout.
            frameArrived.Set();
        }

        public void AddAudioFrame(byte[] audioFrame)
        {
            try
            {
                byte[] encoded = audioEncoder.Encode(audioFrame);
                // Counts the PCM taken in, not the encoded bytes, since the sync above works in
                // PCM time.
                audioBytes += audioFrame.Length;
                muxer.WriteAudioData(encoded, encoded.Length);
            }
            catch (Exception ex)
            {
                // Failures go to the error callback and are not thrown to the caller.
                error(ex.Message);
            }
        }

        private void Work()
        {
            while (running)
            {
                QueuedFrame frame;
                lock (encoding)
                {
                    // TryGet and busy are set under one lock, so WaitDrained never sees an empty
                    // queue while a taken frame is still unwritten.
                    busy = queue.TryGet(out frame);
                }
                if (!busy)
                {
                    // Waits at most 20 ms, so a cleared running flag is seen soon.
                    frameArrived.WaitOne(20);
                    continue;
                }
                try
                {
                    byte[] unit = videoEncoder.Encode(frame.Image);
                    WriteVideo(unit, frame.TimeStamp);
                    ProcessedCount++;
                }
                catch (Exception ex)
                {
                    // A frame that fails is reported and skipped, and the worker carries on.
                    error(ex.Message);
                }
                finally
                {
                    if (AutoDispose)
                    {
                        frame.Image.Dispose();
                    }
                    lock (encoding)
                    {
                        busy = false;
                    }
                }
            }
        }

        private void WriteVideo(byte[] unit, TimeSpan? timeStamp)
        {
            if (timeStamp == null)
            {
                muxer.WriteVideoData(unit);
            }
            else
            {
                muxer.WriteTimedSample(unit, timeStamp.Value);
            }
        }

        /// <summary>
        /// Waits until the worker has taken and encoded every queued frame.
        /// </summary>
        public void WaitDrained()
        {
            while (true)
            {
                lock (encoding)
                {
                    if (queue.IsEmpty() && !busy)
                    {
                        return;
                    }
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Stops the worker, drops or waits for the queued frames, writes out what the encoders
        /// still hold and finishes the file. Later calls do nothing.
        /// </summary>
        public void Close(bool waitFinished)
        {
            if (finished)
            {
                return;
            }
            // Set first, so a second call, such as the one from Dispose, returns at once.
            finished = true;
            if (waitFinished)
            {
                // Draining must come before running is cleared, or the worker stops with frames
                // still queued.
                WaitDrained();
            }
            running = false;
            // The worker must have stopped before this thread flushes the encoder.
            worker.Join();
            // Frames still queued at this point are dropped.
            queue.Clear();
            try
            {
                byte[] unit;
                // Each call to Flush yields one held frame, until it returns null.
                while ((unit = videoEncoder.Flush()) != null)
                {
                    WriteVideo(unit, null);
                }
                byte[] audio = audioEncoder.Flush();
                muxer.WriteAudioData(audio, audio.Length);
                // Comes last, after every remaining video and audio byte is written.
                muxer.Close();
            }
            catch (Exception ex)
            {
                error(ex.Message);
            }
        }

        public void Dispose()
        {
            // worker is null when the constructor failed, and then there is nothing to close.
            if (worker != null)
            {
                Close(false);
            }
            muxer.Dispose();
            // Either encoder may be null if the constructor failed before creating it.
            videoEncoder?.Dispose();
            audioEncoder?.Dispose();
        }
    }
}
