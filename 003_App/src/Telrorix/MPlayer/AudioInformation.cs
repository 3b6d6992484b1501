/*
 * Serializable holder for audio format values (channels, sample rate, bits per sample, format tag)
 * and raw sample bytes, with a duration estimate derived from them.
 */
using System;

namespace Telrorix.MPlayer
{
    [Serializable]
    public class AudioInformation
    {
        private int channelCount;
        private int sampleRate;
        private int bitsNumber;
        private byte[] audioData;
        private int formatTag;

        /// <summary>
        /// Defaults describe mono 16-bit audio at 16000 Hz with no data and format tag 1.
        /// </summary>
        public AudioInformation()
        {
            this.channelCount = 1;
            this.bitsNumber = 16;
            this.sampleRate = 16000;
            this.audioData = null;
            this.formatTag = 1;           
        }

        public AudioInformation(int _channelCount, int _sampleRate, int _bitsNumber, byte[] _audioData, int _formatTag)
        {
            this.channelCount = _channelCount;
            this.bitsNumber = _bitsNumber;
            this.sampleRate = _sampleRate;
            this.audioData = _audioData;

            this.formatTag = _formatTag;
        }

        public int ChannelCount
        {
            get { return channelCount; }
            set { channelCount = value; }
        }
        public int SampleRate
        {
            get { return sampleRate; }
            set { sampleRate = value; }
        }
        public int BitsNumber
        {
            get { return bitsNumber; }
            set { bitsNumber = value; }
        }
        public byte[] AudioData
        {
            get { return audioData; }
            set { audioData = value; }
        }
        public int FormatTag
        {
            get { return formatTag; }
            set { formatTag = value; }
        }

        public int GetTimeInMsecs()
        {            
            if (audioData == null)
            {
                return 0;
            }
            // Bytes per 10 ms, evaluated left to right in integer math: defaults give
            // 16000/100=160, *16=2560, /8=320, *1=320; a sampleRate under 100 makes this zero and
            // the next line divide by zero.
            int bytesAMS = this.sampleRate / 100 * this.bitsNumber / 8 * this.channelCount;
            // Counts whole 10 ms blocks and drops any remainder: 32000 bytes at 320 per block give
            // 100 blocks, so 1000 ms.
            int timeInMsecs = (audioData.Length / bytesAMS) * 10;
            return timeInMsecs;
        }
    }
}
