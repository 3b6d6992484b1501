/*
 * Encodes audio from an AudioFormat provider into a file through a Media Foundation sink writer,
 * with the output MediaType fixed at construction. Encode creates a writer for the file name and
 * sets up one stream. PerformEncode then reads the provider in BufferSize chunks and passes each
 * chunk to ConvertOneBuffer, which wraps the bytes in a timed sample. Sample times come from a
 * running position in 100-nanosecond units, derived from the bytes written. The writer is released
 * at the end of each Encode call, and Dispose runs its release step at most once.
 */
using System;
using System.Runtime.InteropServices;
using NAudio.MediaFoundation;
using NAudio.Wave;

namespace App.MediaEncoding
{
    internal class SinkWriterEncoder : IDisposable
    {
        private readonly MediaType outputMediaType;

        private bool disposed;

        public SinkWriterEncoder(MediaType outputMediaType)
        {
            // Media Foundation must be started before Encode can create writers, buffers or
            // samples.
            MediaFoundationApi.Startup();
            this.outputMediaType = outputMediaType;
        }

        /// <summary>
        /// Each call makes its own writer, so one encoder can write several files in turn. Once the
        /// writer exists, any exception still reaches the release in finally.
        /// </summary>
        public void Encode(string FileName, AudioFormat cbToProvideSamples)
        {
            IMFSinkWriter iMFSinkWriter;
            MediaFoundationInterop.MFCreateSinkWriterFromURL(FileName, null, null, out iMFSinkWriter);
            // The stream takes the output type, its input is the provider's PCM, and writing must
            // begin before the first sample.
            try
            {
                int streamIndex;
                iMFSinkWriter.AddStream(this.outputMediaType.MediaFoundationObject, out streamIndex);
                iMFSinkWriter.SetInputMediaType(streamIndex, MediaFoundationApi.CreateMediaTypeFromWaveFormat(cbToProvideSamples.WaveFormat), null);
                iMFSinkWriter.BeginWriting();
                this.PerformEncode(iMFSinkWriter, streamIndex, cbToProvideSamples);
            }
            finally
            {
                // The writer holds the open file until it is released.
                Marshal.ReleaseComObject(iMFSinkWriter);
            }
        }

        /// <summary>
        /// Reading stops when the provider returns 0. Position is the sum of the earlier buffers'
        /// durations, so each sample starts where the previous one ended. With empty input, no
        /// samples are written but the file is still flushed and finalized.
        /// </summary>
        private void PerformEncode(IMFSinkWriter writer, int streamIndex, AudioFormat sampleProvider)
        {
            int bufferSize = sampleProvider.BufferSize;
            // Reusing one array is fine because ConvertOneBuffer copies it into a fresh Media
            // Foundation buffer.
            byte[] array = new byte[bufferSize];
            long position = 0L;
            while (true)
            {
                int num = sampleProvider.Read(array, bufferSize);
                if (num == 0)
                {
                    break;
                }
                position += this.ConvertOneBuffer(writer, streamIndex, sampleProvider, position, array, num);
            }
            writer.Flush(streamIndex);
            writer.DoFinalize();
        }

        private static long BytesToPosition(int byteCount, object waveFormat)
        {
            // There are 10,000,000 units per second. For example, 4,410 bytes at 176,400 average
            // bytes per second gives 44,100,000,000 / 176,400 = 250,000, which is 25 ms.
            // Multiplying before dividing keeps precision, and the division truncates.
            return 10000000L * byteCount / ((WaveFormat)waveFormat).AverageBytesPerSecond;
        }

        private long ConvertOneBuffer(IMFSinkWriter writer, int streamIndex, AudioFormat sampleProvider, long position, byte[] data, int count)
        {
            IMFMediaBuffer buffer = MediaFoundationApi.CreateMemoryBuffer(count);
            IntPtr intPtr;
            int maxLength;
            int currentLength;
            // The pointer is valid only between Lock and Unlock, so the copy must happen in
            // between.
            buffer.Lock(out intPtr, out maxLength, out currentLength);
            Marshal.Copy(data, 0, intPtr, count);
            buffer.Unlock();
            // Only the bytes read are marked valid and timed, so a short last read adds no stale
            // bytes.
            buffer.SetCurrentLength(count);

            long num = BytesToPosition(count, sampleProvider.WaveFormat);
            IMFSample sample = MediaFoundationApi.CreateSample();
            sample.AddBuffer(buffer);
            sample.SetSampleTime(position);
            sample.SetSampleDuration(num);
            writer.WriteSample(streamIndex, sample);
            // Each buffer yields one sample, and both are released after the write.
            Marshal.ReleaseComObject(sample);
            Marshal.ReleaseComObject(buffer);
            // The duration is returned so PerformEncode can advance the next sample's start time.
            return num;
        }

        protected void DisposeResources(bool bDisposing)
        {
            // The release happens only when the media type is a runtime COM object.
            if (this.outputMediaType != null && Marshal.IsComObject(this.outputMediaType))
            {
                Marshal.FinalReleaseComObject(this.outputMediaType);
            }
        }

        public void Dispose()
        {
            // The flag turns repeat calls into no-ops.
            if (!this.disposed)
            {
                this.disposed = true;
                this.DisposeResources(true);
            }

            GC.SuppressFinalize(this);
        }
    }
}
