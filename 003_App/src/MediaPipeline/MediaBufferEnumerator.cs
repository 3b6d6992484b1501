/*
 * Feeds each frame from a sample provider through a DMO reached via the SourceStream and copies
 * the processed bytes to the caller. The constructor sets the DMO's input type to the given format
 * and its output type to a format with the same sample rate and channel count. It then sizes the
 * input and output buffers. Each MoveNext writes the provider's buffer into the writer, flushes
 * the DMO if requested, runs ProcessInput and then ProcessOutput, and copies the result. Reset
 * only sets a flag, so the flush waits for the next MoveNext.
 */
using System;
using System.Diagnostics;
using Archive.Lookup;
using NAudio.Wave;

namespace MediaPipeline
{
    /// <summary>
    /// 把输入数据交给DMO对象处理，并取出处理后的数据。
    /// </summary>
    internal class MediaBufferEnumerator : IBufferEnumerator, IDisposable
    {
        /// <summary>
        /// 持有DMO对象的源
        /// </summary>
        private SourceStream source;

        /// <summary>
        /// 输出格式
        /// </summary>
        private WaveFormat outputFormat;

        /// <summary>
        /// 输入缓冲区
        /// </summary>
        private OutputWriter writer;

        /// <summary>
        /// 输出缓冲区
        /// </summary>
        private MediaBuffer outputBuffer;

        /// <summary>
        /// 下次处理前是否需要先清空DMO
        /// </summary>
        private bool resetRequested;

        /// <summary>
        /// 构造函数。检查并设置DMO的输入、输出格式，并分配缓冲区。
        /// </summary>
        /// <param name="inputFormat">输入格式</param>
        public MediaBufferEnumerator(WaveFormat inputFormat)
        {
            // The source is created first because MediaObject reaches the DMO through it. If
            // either format check fails, it is disposed before throwing, because the caller never
            // receives this object to dispose.
            source = new SourceStream();
            if (!MediaObject.TestInputType(0, inputFormat))
            {
                source.Dispose();
                throw new ArgumentException((string)CryptoHelper.DecryptString(21878));
            }
            MediaObject.SetInputType(0, inputFormat);

            // NAudio's WaveFormat(rate, channels) gives 16-bit PCM, so a 44100 Hz stereo input
            // yields 44100*2*2 = 176400 average bytes per second.
            outputFormat = new WaveFormat(inputFormat.SampleRate, inputFormat.Channels);
            if (!MediaObject.TestOutputType(0, outputFormat))
            {
                source.Dispose();
                throw new ArgumentException(string.Format((string)CryptoHelper.DecryptString(21930), outputFormat));
            }
            MediaObject.SetOutputType(0, outputFormat);

            // Each buffer's capacity is one second of audio in its own format, taken from
            // AverageBytesPerSecond.
            writer = new OutputWriter(inputFormat.AverageBytesPerSecond);
            outputBuffer = new MediaBuffer(outputFormat.AverageBytesPerSecond);
        }

        /// <summary>
        /// 输出格式
        /// </summary>
        public WaveFormat Current
        {
            get { return outputFormat; }
        }

        private IMediaObject MediaObject
        {
            get { return (IMediaObject)source.GetMediaObject(); }
        }

        /// <summary>
        /// 处理一帧数据，并把处理后的数据拷贝到目标缓冲区中。
        /// </summary>
        /// <returns>拷贝的字节数</returns>
        public int MoveNext(ISampleProvider provider, byte[] destination, int offset)
        {
            writer.Write((byte[])provider.GetBuffer(), provider.GetLength());

            // The requested flush runs after the new frame is written into the writer but before
            // ProcessInput, so only data the DMO already held is dropped.
            if (resetRequested)
            {
                MediaObject.Flush();
                resetRequested = false;
            }

            MediaObject.ProcessInput(0, (Telrorix.MPlayer.Engine.Dmo.IMediaBuffer)writer, SampleFlags.None, 0L, 0L);

            ((Telrorix.MPlayer.Engine.Dmo.IMediaBuffer)outputBuffer.GetBuffer()).SetLength(0);
            outputBuffer.SetStatus(ProcessMode.None);
            // The output length was cleared just above, so GetDataLength afterwards counts only
            // what this ProcessOutput call produced.
            MediaObject.ProcessOutput(BufferFlags.None, 1, new MediaBuffer[] { outputBuffer });

            // When the DMO produces nothing, the method returns 0 and leaves the destination
            // untouched.
            if (outputBuffer.GetDataLength() == 0)
            {
                Debug.WriteLine((string)CryptoHelper.DecryptString(21992));
                return 0;
            }

            outputBuffer.CopyTo(destination, offset);
            Debug.Assert(!outputBuffer.IsIncomplete(), (string)CryptoHelper.DecryptString(22094));
            return outputBuffer.GetDataLength();
        }

        /// <summary>
        /// 下次处理前清空DMO。
        /// </summary>
        public void Reset()
        {
            resetRequested = true;
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        public void Dispose()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }

            outputBuffer.Dispose();

            if (source != null)
            {
                source.Dispose();
                source = null;
            }
        }
    }
}
