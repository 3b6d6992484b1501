using System;
using Mp3Interop;
using BoxWriting;

namespace Mp3Encoding
{
    /// <summary>
    /// MP3 encoder wrapper over libmp3lame: 16-bit interleaved PCM in, MP3 frames out.
    /// </summary>
    internal class Mp3Encoder : IAudioEncoder
    {
        private nint flags;
        private readonly int channels;

        public Mp3Encoder(int sampleRate, int channels)
        {
            this.channels = channels;
            flags = LameNative.lame_init();
            LameNative.lame_set_in_samplerate(flags, sampleRate);
            LameNative.lame_set_num_channels(flags, channels);
            LameNative.lame_set_brate(flags, 128);
            LameNative.lame_set_bWriteVbrTag(flags, 0);
            if (flags == 0 || LameNative.lame_init_params(flags) < 0)
            {
                Dispose();
                throw new InvalidOperationException("The MP3 encoder cannot open " + sampleRate + " Hz, " + channels + " channels.");
            }
        }

        public byte[] Encode(byte[] inputBuffer)
        {
            // Samples per channel: 4608 bytes of stereo are 1152 samples.
            int samples = inputBuffer.Length / (2 * channels);
            // For 1152 samples this is 1440 + 7200 = 8640 bytes.
            byte[] output = new byte[samples * 5 / 4 + 7200];
            // For mono, the same buffer is passed as both left and right.
            int length = channels == 1
                ? LameNative.lame_encode_buffer(flags, inputBuffer, inputBuffer, samples, output, output.Length)
                : LameNative.lame_encode_buffer_interleaved(flags, inputBuffer, samples, output, output.Length);
            return Trim(output, length);
        }

        public byte[] Flush()
        {
            byte[] output = new byte[7200];
            return Trim(output, LameNative.lame_encode_flush(flags, output, output.Length));
        }

        private static byte[] Trim(byte[] output, int length)
        {
            // A negative length is the encoder's error code.
            if (length < 0)
            {
                throw new InvalidOperationException("The MP3 encoder failed with code " + length + ".");
            }
            // Cuts the buffer down to the bytes actually written.
            Array.Resize(ref output, length);
            return output;
        }

        public void Dispose()
        {
            // flags is zeroed after closing, so a second Dispose does nothing.
            if (flags != 0)
            {
                LameNative.lame_close(flags);
                flags = 0;
            }
        }
    }
}
