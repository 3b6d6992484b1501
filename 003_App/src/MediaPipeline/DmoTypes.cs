using System;
using NAudio.Dmo;
using NAudio.Wave;

namespace Telrorix.MPlayer.Engine.Dmo
{
    /// <summary>The DMO media buffer interface: NAudio's.</summary>
    internal interface IMediaBuffer : NAudio.Dmo.IMediaBuffer
    {
    }
}

namespace MediaPipeline
{
    /// <summary>A frame decompressor: its output format, one frame at a time, and a reset.</summary>
    internal interface IBufferEnumerator : IDisposable
    {
        WaveFormat Current { get; }

        int MoveNext(ISampleProvider provider, byte[] destination, int offset);

        void Reset();
    }

    /// <summary>One compressed frame: its bytes and length.</summary>
    internal interface ISampleProvider
    {
        object GetBuffer();

        int GetLength();
    }

    /// <summary>
    /// Each enum has only None, set to NAudio's value, so the casts in DmoObject pass it straight
    /// through.
    /// </summary>
    internal enum SampleFlags { None = DmoInputDataBufferFlags.None }

    internal enum ProcessMode { None = DmoOutputDataBufferFlags.None }

    internal enum BufferFlags { None = DmoProcessOutputFlags.None }

    /// <summary>The DMO that decodes the frames: Windows Media's MP3 decoder.</summary>
    internal class SourceStream : IDisposable
    {
        private readonly WindowsMediaMp3Decoder decoder = new WindowsMediaMp3Decoder();

        /// <summary>
        /// Each call wraps the same decoder's media object in a new DmoObject.
        /// </summary>
        public object GetMediaObject() => new DmoObject(decoder.MediaObject);

        public void Dispose() => decoder.Dispose();
    }

    internal interface IMediaObject
    {
        bool TestInputType(int stream, WaveFormat format);
        void SetInputType(int stream, WaveFormat format);
        bool TestOutputType(int stream, WaveFormat format);
        void SetOutputType(int stream, WaveFormat format);
        void Flush();
        void ProcessInput(int stream, Telrorix.MPlayer.Engine.Dmo.IMediaBuffer buffer, SampleFlags flags, long timestamp, long duration);
        void ProcessOutput(BufferFlags flags, int count, MediaBuffer[] buffers);
    }

    /// <summary>IMediaObject over NAudio's MediaObject.</summary>
    internal class DmoObject : IMediaObject
    {
        private readonly MediaObject mediaObject;

        public DmoObject(MediaObject mediaObject)
        {
            this.mediaObject = mediaObject;
        }

        public bool TestInputType(int stream, WaveFormat format) => mediaObject.SupportsInputWaveFormat(stream, format);
        public void SetInputType(int stream, WaveFormat format) => mediaObject.SetInputWaveFormat(stream, format);
        public bool TestOutputType(int stream, WaveFormat format) => mediaObject.SupportsOutputWaveFormat(stream, format);
        public void SetOutputType(int stream, WaveFormat format) => mediaObject.SetOutputWaveFormat(stream, format);
        public void Flush() => mediaObject.Flush();

        public void ProcessInput(int stream, Telrorix.MPlayer.Engine.Dmo.IMediaBuffer buffer, SampleFlags flags, long timestamp, long duration)
        {
            mediaObject.ProcessInput(stream, buffer, (DmoInputDataBufferFlags)flags, timestamp, duration);
        }

        public void ProcessOutput(BufferFlags flags, int count, MediaBuffer[] buffers)
        {
            // The array holds copies of each Output, so they are written back to keep what
            // ProcessOutput set.
            DmoOutputDataBuffer[] outputs = Array.ConvertAll(buffers, b => b.Output);
            mediaObject.ProcessOutput((DmoProcessOutputFlags)flags, count, outputs);
            for (int i = 0; i < buffers.Length; i++)
            {
                buffers[i].Output = outputs[i];
            }
        }
    }

    /// <summary>The input media buffer, loaded with one frame at a time.</summary>
    internal class OutputWriter : NAudio.Dmo.MediaBuffer, Telrorix.MPlayer.Engine.Dmo.IMediaBuffer
    {
        public OutputWriter(int maxLength) : base(maxLength)
        {
        }

        /// <summary>
        /// One frame per call. maxLength bounds the frame's length.
        /// </summary>
        public void Write(byte[] data, int length) => LoadData(data, length);
    }

    /// <summary>An output data buffer of the DMO.</summary>
    internal class MediaBuffer : IDisposable
    {
        internal DmoOutputDataBuffer Output;

        public MediaBuffer(int maxLength)
        {
            Output = new DmoOutputDataBuffer(maxLength);
        }

        /// <summary>
        /// A new view on each call, over the same NAudio buffer.
        /// </summary>
        public object GetBuffer() => new BufferView(Output.MediaBuffer);

        /// <summary>
        /// NAudio's buffer takes its status from each ProcessOutput, so only None can be asked for.
        /// </summary>
        public void SetStatus(ProcessMode status) => System.Diagnostics.Debug.Assert(status == ProcessMode.None);

        public int GetDataLength() => Output.Length;

        public void CopyTo(byte[] destination, int offset) => Output.RetrieveData(destination, offset);

        /// <summary>
        /// True while the DMO holds more output, so ProcessOutput is called again.
        /// </summary>
        public bool IsIncomplete() => Output.MoreDataAvailable;

        public void Dispose() => Output.Dispose();

        private class BufferView : Telrorix.MPlayer.Engine.Dmo.IMediaBuffer
        {
            private readonly NAudio.Dmo.IMediaBuffer inner;

            public BufferView(NAudio.Dmo.IMediaBuffer inner)
            {
                this.inner = inner;
            }

            public int SetLength(int length) => inner.SetLength(length);
            public int GetMaxLength(out int maxLength) => inner.GetMaxLength(out maxLength);
            public int GetBufferAndLength(IntPtr bufferPointerPointer, IntPtr validDataLengthPointer) => inner.GetBufferAndLength(bufferPointerPointer, validDataLengthPointer);
        }
    }
}
