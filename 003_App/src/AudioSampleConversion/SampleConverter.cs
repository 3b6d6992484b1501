/*
 * Picks and runs routines that split an interleaved block of audio frames into one output buffer
 * per channel, converting each sample to the requested encoding on the way. SelectSampleWriter
 * reads the channel count and bit depth from an NAudio WaveFormat and returns a SampleWriter
 * delegate for that combination, or null when the bit depth is neither 16 nor 32. Each writer
 * takes a raw input pointer and an IntPtr[] of per-channel output pointers, and reads frames in
 * order: frame i, channel ch sits at input index i*channelNum+ch. Float sources are clamped to
 * [-1, 1] and scaled by the maximum of the target integer width, truncating toward zero.
 */
using System;
using ESBasic;
using SampleEncoding = AudioFormats.SampleEncoding;

namespace AudioSampleConversion
{
    /// <summary>
    /// Converts interleaved audio samples into separate channel buffers of the requested sample format.
    /// </summary>
    internal partial class SampleConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static SampleWriter SelectSampleWriter(object reader, SampleEncoding encoding)
        {
            // Only exactly two channels select the dedicated stereo writers. Mono and any count
            // above two use the general loops, which handle any channelNum.
            bool isStereo = GetChannelCount(reader) == 2;
            int bitsPerSample;
            // The source bit depth decides how the input pointer is read: 16 means interleaved
            // shorts, 32 means interleaved floats. Any other depth falls through to return null,
            // so callers must handle a null writer.
            switch (encoding)
            {
                case SampleEncoding.Int16:
                    bitsPerSample = GetBitsPerSample(reader);
                    if (bitsPerSample == 16)
                    {
                        return isStereo ? new SampleWriter(SplitStereoInt16Channels) : new SampleWriter(MixInt16ToChannelArrays);
                    }
                    if (bitsPerSample == 32)
                    {
                        return isStereo ? new SampleWriter(SplitStereoFloatToInt16) : new SampleWriter(DeinterleaveFloatToInt16Channels);
                    }
                    return null;
                case SampleEncoding.Int24:
                    bitsPerSample = GetBitsPerSample(reader);
                    if (bitsPerSample == 16)
                    {
                        // 16-bit input cannot be written as 24-bit output. The exception message
                        // comes from GetResourceString by numeric id.
                        throw new ArgumentException((string)GetResourceString(44646));
                    }
                    if (bitsPerSample == 32)
                    {
                        // There is no stereo-specific 24-bit writer; the general loop also covers
                        // two channels.
                        return new SampleWriter(WriteFloatAsInt24Bytes);
                    }
                    return null;
                case SampleEncoding.Int32:
                    bitsPerSample = GetBitsPerSample(reader);
                    if (bitsPerSample == 16)
                    {
                        // 16-bit to 32-bit output does no scaling. The short is placed as
                        // described in the writers' own comments.
                        return isStereo ? new SampleWriter(SplitStereoInt16) : new SampleWriter(DeinterleaveInt16ToChannels);
                    }
                    if (bitsPerSample == 32)
                    {
                        return isStereo ? new SampleWriter(SplitStereoFloatToInt32) : new SampleWriter(DeinterleaveFloatToInt32Channels);
                    }
                    return null;
                case SampleEncoding.Float:
                    bitsPerSample = GetBitsPerSample(reader);
                    if (bitsPerSample == 16)
                    {
                        throw new ArgumentException((string)GetResourceString(44646));
                    }
                    if (bitsPerSample == 32)
                    {
                        return new SampleWriter(CopyFloatChannels);
                    }
                    return null;
                default:
                    // The message template is formatted with the enum member's name; Enum.GetName
                    // gives null for a value with no named member.
                    throw new ArgumentException(string.Format((string)GetResourceString(44702), Enum.GetName(typeof(SampleEncoding), encoding)));
            }
        }

        // The 16-bit sample goes into the upper half of each 32-bit output value.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void SplitStereoInt16(IntPtr curData, object outData, int channelNum, int frames)
        {
            // Both stereo writers ignore channelNum and expect outData to hold exactly the left
            // and right pointers. The +1 offsets each cursor by one short into its first 32-bit
            // slot.
            short* pInput = (short*)(void*)curData;
            IntPtr[] outputs = (IntPtr[])outData;
            short* pLeft = (short*)(void*)outputs[0] + 1;
            short* pRight = (short*)(void*)outputs[1] + 1;
            for (int i = 0; i < frames; i++)
            {
                *pLeft = *pInput;
                *pRight = pInput[1];
                // Each 32-bit output slot spans two shorts, so the cursors step by 2. The other
                // short of each slot is never written.
                pInput += 2;
                pLeft += 2;
                pRight += 2;
            }
        }

        // The 16-bit sample goes into the upper half of each 32-bit output value.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void DeinterleaveInt16ToChannels(IntPtr curData, object outData, int channelNum, int frames)
        {
            short* pInput = (short*)(void*)curData;
            // Each channel gets its own cursor, and each cursor advances independently of the
            // others.
            short*[] outputs = new short*[channelNum];
            for (int ch = 0; ch < channelNum; ch++)
            {
                outputs[ch] = (short*)(void*)((IntPtr[])outData)[ch] + 1;
            }
            // With 3 channels, input shorts 0, 1 and 2 go to channels 0, 1 and 2 of frame 0, and
            // input short 3 starts frame 1.
            for (int i = 0; i < frames; i++)
            {
                for (int ch = 0; ch < channelNum; ch++)
                {
                    *outputs[ch] = *pInput++;
                    // Steps past the untouched short to the next 32-bit slot, so each channel
                    // buffer needs 4*frames bytes.
                    outputs[ch] += 2;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void SplitStereoFloatToInt32(IntPtr curData, object outData, int channelNum, int frames)
        {
            // Each float is widened to double and clamped before scaling, so out-of-range input
            // saturates instead of wrapping.
            float* pInput = (float*)(void*)curData;
            IntPtr[] outputs = (IntPtr[])outData;
            int* pLeft = (int*)(void*)outputs[0];
            int* pRight = (int*)(void*)outputs[1];
            for (int i = 0; i < frames; i++)
            {
                *pLeft++ = ClampFloatToInt32(*pInput);
                *pRight++ = ClampFloatToInt32(pInput[1]);
                pInput += 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void DeinterleaveFloatToInt32Channels(IntPtr curData, object outData, int channelNum, int frames)
        {
            // Every output buffer needs room for frames ints.
            float* pInput = (float*)(void*)curData;
            int*[] outputs = new int*[channelNum];
            for (int ch = 0; ch < channelNum; ch++)
            {
                outputs[ch] = (int*)(void*)((IntPtr[])outData)[ch];
            }
            for (int i = 0; i < frames; i++)
            {
                for (int ch = 0; ch < channelNum; ch++)
                {
                    *outputs[ch]++ = ClampFloatToInt32(*pInput++);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void SplitStereoInt16Channels(IntPtr curData, object outData, int channelNum, int frames)
        {
            // Samples are copied unchanged; only the interleaving is undone.
            short* pInput = (short*)(void*)curData;
            IntPtr[] outputs = (IntPtr[])outData;
            short* pLeft = (short*)(void*)outputs[0];
            short* pRight = (short*)(void*)outputs[1];
            for (int i = 0; i < frames; i++)
            {
                *pLeft++ = *pInput;
                *pRight++ = pInput[1];
                pInput += 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void MixInt16ToChannelArrays(IntPtr curData, object outData, int channelNum, int frames)
        {
            // Copies each short unchanged into its channel buffer; no samples are combined.
            short* pInput = (short*)(void*)curData;
            short*[] outputs = new short*[channelNum];
            for (int ch = 0; ch < channelNum; ch++)
            {
                outputs[ch] = (short*)(void*)((IntPtr[])outData)[ch];
            }
            for (int i = 0; i < frames; i++)
            {
                for (int ch = 0; ch < channelNum; ch++)
                {
                    *outputs[ch]++ = *pInput++;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void SplitStereoFloatToInt16(IntPtr curData, object outData, int channelNum, int frames)
        {
            // Float input is clamped and scaled to 16 bits; for example, 0.5 becomes 16383.
            float* pInput = (float*)(void*)curData;
            IntPtr[] outputs = (IntPtr[])outData;
            short* pLeft = (short*)(void*)outputs[0];
            short* pRight = (short*)(void*)outputs[1];
            for (int i = 0; i < frames; i++)
            {
                *pLeft++ = ClampFloatToInt16(*pInput);
                *pRight++ = ClampFloatToInt16(pInput[1]);
                pInput += 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void DeinterleaveFloatToInt16Channels(IntPtr curData, object outData, int channelNum, int frames)
        {
            float* pInput = (float*)(void*)curData;
            short*[] outputs = new short*[channelNum];
            for (int ch = 0; ch < channelNum; ch++)
            {
                outputs[ch] = (short*)(void*)((IntPtr[])outData)[ch];
            }
            for (int i = 0; i < frames; i++)
            {
                for (int ch = 0; ch < channelNum; ch++)
                {
                    *outputs[ch]++ = ClampFloatToInt16(*pInput++);
                }
            }
        }

        /// <summary>
        /// Each output sample takes 3 bytes in little-endian order, so every channel buffer needs
        /// 3*frames bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void WriteFloatAsInt24Bytes(IntPtr curData, object outData, int channelNum, int frames)
        {
            float* pInput = (float*)(void*)curData;
            byte*[] outputs = new byte*[channelNum];
            for (int ch = 0; ch < channelNum; ch++)
            {
                outputs[ch] = (byte*)(void*)((IntPtr[])outData)[ch];
            }
            for (int i = 0; i < frames; i++)
            {
                for (int ch = 0; ch < channelNum; ch++)
                {
                    // For example, 0.5 gives 4194303 (0x3FFFFF), which is written as bytes FF, FF,
                    // 3F. The upper byte of the int is dropped.
                    int sample = ClampFloatToInt24(*pInput++);
                    *outputs[ch]++ = (byte)sample;
                    *outputs[ch]++ = (byte)(sample >> 8);
                    *outputs[ch]++ = (byte)(sample >> 16);
                }
            }
        }

        /// <summary>
        /// Float is copied to float with no clamping, so values outside [-1, 1] pass through
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        unsafe internal static void CopyFloatChannels(IntPtr curData, object outData, int channelNum, int frames)
        {
            float* pInput = (float*)(void*)curData;
            float*[] outputs = new float*[channelNum];
            for (int ch = 0; ch < channelNum; ch++)
            {
                outputs[ch] = (float*)(void*)((IntPtr[])outData)[ch];
            }
            for (int i = 0; i < frames; i++)
            {
                for (int ch = 0; ch < channelNum; ch++)
                {
                    *outputs[ch]++ = *pInput++;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ScaleToInt24(double d)
        {
            int num;
            // Values above 1 or below -1 are clamped to the nearest bound before scaling.
            if (d > 1)
            {
                d = 1;
            }
            else
            {
                if (d < -1)
                {
                    d = -1;
                }
            }
            // 8388607 is the largest signed 24-bit value. The cast truncates toward zero: 0.5
            // gives 4194303 and -1 gives -8388607, so -8388608 is never produced.
            num = (int)(d * 8388607);
            return num;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ScaleToInt32(double d)
        {
            int num = default(int);
            if (d > 1)
            {
                d = 1;
            }
            else
            {
                if (d < -1)
                {
                    d = -1;
                }
            }
            // At the bounds, 1 gives 2147483647 and -1 gives -2147483647. Clamping first keeps the
            // product inside int range.
            num = (int)(d * 2147483647);
            return num;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static short ScaleToInt16(double d)
        {
            short num = default(short);
            if (d > 1)
            {
                d = 1;
            }
            else
            {
                if (d < -1)
                {
                    d = -1;
                }
            }
            // Input 1.5 is clamped to 1 and gives 32767. Input -0.25 gives -8191 after truncation,
            // and -32768 is never produced.
            num = (short)(d * 32767d);
            return num;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SampleConverter()
        {
            // InitializeDependencies runs before InitializeInstance receives the new instance.
            InitializeDependencies();
            InitializeInstance(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SampleConverter()
        {
            // The static constructor runs once, before any static member of the class is first
            // used.
            InitializeStatics();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetChannelCount(object reader)
        {
            // reader must be a WaveFormat. Any other object makes the cast throw
            // InvalidCastException.
            return ((NAudio.Wave.WaveFormat)reader).Channels;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetBitsPerSample(object reader)
        {
            // Like GetChannelCount, this requires reader to be a WaveFormat.
            return ((NAudio.Wave.WaveFormat)reader).BitsPerSample;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id)
        {
            // Returns the message text for the given id. Callers cast the result to string for
            // exception messages.
            return Archive.Lookup.CryptoHelper.DecryptString(id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ClampFloatToInt32(double d)
        {
            // Float samples are widened to double at each call site before clamping.
            return ScaleToInt32(d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static short ClampFloatToInt16(double d)
        {
            return ScaleToInt16(d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ClampFloatToInt24(double d)
        {
            return ScaleToInt24(d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeStatics()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
