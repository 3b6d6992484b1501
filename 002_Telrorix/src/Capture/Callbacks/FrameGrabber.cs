/*
 * Receives DirectShow sample-grabber callbacks and turns each sample into a managed byte array
 * while capturing is switched on. SetFrameSize and Start set how many bytes a sample is taken to
 * hold, and Stop clears the flag so SampleCB drops later samples. SampleCB copies the sample's
 * buffer under the object's lock and keeps a clone in a cache sized by maxQueuedFramesCount. It
 * then raises FrameReceived outside the lock and reports failures through ErrorOccurred. Release
 * stops capture, replaces the cache and lets go of the COM objects it holds.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using ESBasic;
using ESBasic.ObjectManagement.Cache;
using Telrorix.MCapture;
using Telrorix.MCapture.Engine;
using Telrorix.MCapture.Engine.DShow;
using Telrorix.MCapture.Engine.DShow.Core;
using Microsoft.Win32;

namespace Capture.Callbacks
{
    internal class FrameGrabber : ISampleGrabberCB
    {
        #region public

        /// <summary>
        /// Each event starts with an empty delegate, so raising it works with no subscribers.
        /// </summary>
        public event CbGeneric<byte[]> FrameReceived = delegate { };
        public event CbGeneric<Exception> ErrorOccurred = delegate { };
        public event CbGeneric<Size> FormatChanged = delegate { };

        /// <summary>
        /// Reports the capacity the cache was created with, not how many frames it currently holds.
        /// </summary>
        public int BufferSize
        {
            get { return this.maxQueuedFramesCount; }
        }

        public string DeviceName
        {
            get { return null; }
        }

        public bool IsCapturing
        {
            get { return this.isCapturing; }
        }

        public Size FrameSize
        {
            get { return this.frameSize; }
        }

        public int GetActualFrameRate
        {
            get { return this.actualFrameRate; }
        }

        /// <summary>
        /// The resolution is stored as given, even if empty; the empty-size fallback only happens
        /// in SetFrameSize.
        /// </summary>
        public FrameGrabber(Size resolution, int maxQueuedFramesCount)
        {
            this.frameSize = resolution;
            this.maxQueuedFramesCount = maxQueuedFramesCount;
            this.frameCache = new CircleCache<byte[]>(this.maxQueuedFramesCount);
        }

        /// <summary>
        /// Only updates frameSize; sampleSize is recomputed at the next Start, so a change made
        /// while capturing does not alter how many bytes SampleCB copies until then.
        /// </summary>
        public void SetFrameSize(Size resolution)
        {
            if (Helpers.EqualSize(resolution, this.frameSize))
            {
                return;
            }

            this.frameSize = resolution;
            // An empty size falls back to the standard capture constants, so
            // SetFrameSize(Size.Empty) from a non-empty size leaves STD_CAPTURE_WIDTH by
            // STD_CAPTURE_HEIGHT.
            if (this.frameSize.IsEmpty)
            {
                this.frameSize = new Size(Constants.STD_CAPTURE_WIDTH, Constants.STD_CAPTURE_HEIGHT);
            }
        }

        public void Start()
        {
            // Example: 640x480 with bitCount 0 gives 640*480*24/8 = 921600 bytes; the lock keeps
            // SampleCB from copying while sampleSize changes.
            lock (this)
            {
                // Without a media type from a graph, a sample is one frame of 24-bit RGB.
                this.sampleSize = this.frameSize.Width * this.frameSize.Height * (this.bitCount == 0 ? 24 : this.bitCount) / 8;
                this.isCapturing = true;
            }
        }

        public void Stop()
        {
            lock (this)
            {
                this.isCapturing = false;
            }
        }

        public void Release()
        {
            this.ReleaseResources();
        }

        #endregion   

        #region Private

        private bool isCapturing;
        private bool isOpened;
        private int sampleSize;
        private Guid mediaSubType;
        private object graphBuilder;
        private object sourceFilter;
        private object grabberFilter;
        private int actualFrameRate;
        private CircleCache<byte[]> frameCache;
        private int maxQueuedFramesCount;
        private object mediaControl;
        private Size frameSize;
        private int bitCount;

        private void ReleaseResources()
        {
            // Stopping first makes SampleCB's locked check fail, so no sample is copied into the
            // cache being dropped.
            this.Stop();
            this.frameCache = new CircleCache<byte[]>(this.maxQueuedFramesCount);
            foreach (object comObject in new[] { this.mediaControl, this.grabberFilter, this.sourceFilter, this.graphBuilder })
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                {
                    Marshal.ReleaseComObject(comObject);
                }
            }
            // Nulling the fields keeps a second Release from releasing the same wrappers again.
            this.mediaControl = this.grabberFilter = this.sourceFilter = this.graphBuilder = null;
            this.isOpened = false;
        }        
        #endregion 

        /// <summary>
        /// Returns 0 on every path, including after an exception, so the graph never receives a
        /// failure code.
        /// </summary>
        public int SampleCB(double SampleTime, IntPtr pSample)
        {
            // Unlocked fast path; the flag is checked again under the lock because Stop may run in
            // between.
            if (!this.isCapturing)
            {
                return 0;
            }

            try
            {
                byte[] frameBytes = null;
                lock (this)
                {
                    if (this.isCapturing)
                    {
                        // pSample is the media sample; its buffer holds the frame. Copies exactly
                        // sampleSize bytes, so sampleSize must not exceed that buffer.
                        int nFrameBuflen = this.sampleSize;
                        frameBytes = new byte[nFrameBuflen];

                        // The wrapper obtained for pSample is released after the copy, so the
                        // sample is not kept referenced past this callback.
                        object sample = Marshal.GetObjectForIUnknown(pSample);
                        IntPtr buffer;
                        ((IMediaSample)sample).GetPointer(out buffer);
                        Marshal.Copy(buffer, frameBytes, 0, nFrameBuflen);
                        if (Marshal.IsComObject(sample))
                        {
                            Marshal.ReleaseComObject(sample);
                        }

                        // The cache gets its own clone, so a FrameReceived handler that modifies
                        // frameBytes does not change the cached frame.
                        this.frameCache.Add((byte[])frameBytes.Clone());
                    }
                }

                // Raised outside the lock so a slow handler does not block Start, Stop or the next
                // sample's copy.
                if (frameBytes != null && this.FrameReceived != null)
                {
                    this.FrameReceived(frameBytes);
                }

                return 0;
            }
            catch (Exception ex)
            {
                // Failures in copying or in a FrameReceived handler both land here and are not
                // rethrown.
                if (this.ErrorOccurred != null)
                {
                    this.ErrorOccurred(ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Ignores the buffer; frames arrive through SampleCB.
        /// </summary>
        public int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            return 0;
        }

        /// <summary>
        /// Clears the flag without taking the lock, unlike Stop.
        /// </summary>
        public void Initialize()
        {
            this.isCapturing = false;
        }
    }
}
