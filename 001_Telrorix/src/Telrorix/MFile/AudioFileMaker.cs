using System;
using BinaryFrameWriting;
using BoxWriting;
using Mp3Encoding;

namespace Telrorix.MFile
{
    /// <summary>
    /// Writes audio frames through a BinaryFrameWriter, with close handling shared via BaseMaker.
    /// </summary>
    public class AudioFileMaker : BaseMaker
    {
        BinaryFrameWriter writer;
        IAudioEncoder encoder;

        /// <summary>
        /// Codec, sample rate and channel count all apply to the file at filePath.
        /// PcmWav writes a RIFF/WAVE file, AAC an ADTS stream, MP3 MPEG audio frames.
        /// </summary>
        public void Initialize(string filePath, AudioCodecType audioCodec, int audioSampleRate, int audioChannelCount)
        {
            if (audioCodec == AudioCodecType.AAC)
            {
                Mp4BoxWriter aac = new Mp4BoxWriter();
                aac.WriteBoxHeader(audioSampleRate, audioChannelCount);
                encoder = aac;
            }
            else if (audioCodec == AudioCodecType.MP3)
            {
                encoder = new Mp3Encoder(audioSampleRate, audioChannelCount);
            }
            writer = new BinaryFrameWriter(filePath);
            if (encoder != null)
            {
                return;
            }
            writer.WriteString("RIFF", 0, 4);
            writer.WriteSizeField();
            writer.WriteString("WAVEfmt ", 0, 8);
            writer.WriteBytes(BitConverter.GetBytes(16));
            writer.WriteBytes(BitConverter.GetBytes((short)1));
            writer.WriteBytes(BitConverter.GetBytes((short)audioChannelCount));
            writer.WriteBytes(BitConverter.GetBytes(audioSampleRate));
            writer.WriteBytes(BitConverter.GetBytes(audioSampleRate * audioChannelCount * 2));
            writer.WriteBytes(BitConverter.GetBytes((short)(audioChannelCount * 2)));
            writer.WriteBytes(BitConverter.GetBytes((short)16));
            writer.WriteString("data", 0, 4);
            writer.WriteSizeField();
        }

        /// <summary>
        /// A 16-bit PCM wave file, the codec the other makers default to.
        /// </summary>
        public void Initialize(string filePath, int audioSampleRate, int audioChannelCount)
        {
            Initialize(filePath, AudioCodecType.PcmWav, audioSampleRate, audioChannelCount);
        }

        /// <summary>
        /// 16-bit PCM at the sample rate and channel count given to Initialize.
        /// </summary>
        public void AddAudioFrame(byte[] audioframe)
        {
            writer.WriteBytes(encoder == null ? audioframe : encoder.Encode(audioframe));
        }

        /// <summary>
        /// waitFinished comes from the base Close signature, so callers can close through a
        /// BaseMaker reference.
        /// </summary>
        public override void Close(bool waitFinished)
        {
            if (writer == null)
            {
                return;
            }
            if (encoder != null)
            {
                writer.WriteBytes(encoder.Flush());
            }
            ReleaseOutput();
        }

        internal override void ReleaseOutput()
        {
            writer?.Finish();
            writer = null;
            encoder?.Dispose();
            encoder = null;
        }
    }
}
