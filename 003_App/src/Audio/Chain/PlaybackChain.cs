using System;
using System.IO;
using NAudio.Wave;

namespace Blocks
{
    /// <summary>
    /// A wave format: NAudio's WaveFormat.
    /// </summary>
    internal class BlockReader : WaveFormat
    {
        public BlockReader(int rate, int bits, int channels) : base(rate, bits, channels)
        {
        }

        private BlockReader(BinaryReader reader) : base(reader)
        {
        }

        public int GetChannelCount() => Channels;

        public int GetBitsPerSample() => BitsPerSample;

        /// <summary>
        /// Reads a format chunk body of the given length.
        /// </summary>
        public static BlockReader byt5XXuEbA(BinaryReader reader, int formatChunkLength)
        {
            using (MemoryStream chunk = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(chunk))
            {
                // NAudio reads the body behind its length, so the length goes first.
                writer.Write(formatChunkLength);
                writer.Write(reader.ReadBytes(formatChunkLength));
                chunk.Position = 0;
                return new BlockReader(new BinaryReader(chunk));
            }
        }
    }
}

namespace eDhPSqsBSOEoNKkuiDi
{
    /// <summary>
    /// The player's queue of PCM: NAudio's BufferedWaveProvider holding the given seconds.
    /// </summary>
    internal class sYno2LshercPDtZXrcC : BufferedWaveProvider
    {
        public sYno2LshercPDtZXrcC(Blocks.BlockReader format, int seconds) : base(format)
        {
            BufferDuration = TimeSpan.FromSeconds(seconds);
        }

        /// <summary>The bytes queued.</summary>
        public int Xd8OfI6JXe() => BufferedBytes;

        /// <summary>True: what does not fit is dropped instead of throwing.</summary>
        public void UFwOGNrHh2(bool discardOnOverflow) => DiscardOnBufferOverflow = discardOnOverflow;

        public void d98OMPlggv(byte[] buffer, int offset, int count) => AddSamples(buffer, offset, count);

        public void L5pOYbYsVq() => ClearBuffer();
    }
}

namespace T40E9tMQiqWMo8QCEiT
{
    /// <summary>
    /// An audio output: takes its source in Vprtwmyisla, then plays and stops.
    /// </summary>
    internal interface lpsPROMreX6MLvaFBIs : IDisposable
    {
        void Vprtwmyisla(IWaveProvider source);

        void Play();

        void Stop();
    }
}

namespace RbHJMdMgfgohW01kFPT
{
    /// <summary>
    /// The wave-out player: NAudio's WaveOut with a function callback on device DeviceNumber.
    /// </summary>
    internal class Mt7Xx7M3spAESrEM7pi : T40E9tMQiqWMo8QCEiT.lpsPROMreX6MLvaFBIs
    {
        private readonly WaveOut waveOut = new WaveOut(WaveCallbackInfo.FunctionCallback());

        public int DeviceNumber
        {
            get { return waveOut.DeviceNumber; }
            set { waveOut.DeviceNumber = value; }
        }

        public void Vprtwmyisla(IWaveProvider source) => waveOut.Init(source);

        public void Play() => waveOut.Play();

        public void Stop() => waveOut.Stop();

        public void Dispose() => waveOut.Dispose();
    }
}
