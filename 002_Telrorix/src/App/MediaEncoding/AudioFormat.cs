using NAudio.Wave;

namespace App.MediaEncoding
{
    /// <summary>
    /// The sample source of SinkWriterEncoder: reads a wave provider a second at a time.
    /// </summary>
    internal class AudioFormat
    {
        private readonly IWaveProvider source;

        public AudioFormat(IWaveProvider source)
        {
            this.source = source;
        }

        public WaveFormat WaveFormat => source.WaveFormat;

        public int BufferSize => source.WaveFormat.AverageBytesPerSecond;

        public int Read(byte[] buffer, int count)
        {
            return source.Read(buffer, 0, count);
        }
    }
}
