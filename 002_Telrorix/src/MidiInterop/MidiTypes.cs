using System;

namespace MidiInterop
{
    /// <summary>
    /// A MIDI short message, packed as winmm gives it: status in the low byte, then two data bytes.
    /// </summary>
    internal struct MidiMessageData
    {
        public readonly int RawData;

        private MidiMessageData(int rawData)
        {
            RawData = rawData;
        }

        public byte Status => (byte)RawData;

        public byte Data1 => (byte)(RawData >> 8);

        public byte Data2 => (byte)(RawData >> 16);

        public static explicit operator MidiMessageData(int rawData)
        {
            return new MidiMessageData(rawData);
        }
    }

    internal partial class MidiNativeMethods
    {
        /// <summary>
        /// The MIM_* and MOM_* messages of the MIDI callbacks.
        /// </summary>
        internal enum MidiCallbackMessage
        {
            InputOpen = 0x3C1,
            InputClose = 0x3C2,
            Data = 0x3C3,
            LongData = 0x3C4,
            Error = 0x3C5,
            LongError = 0x3C6,
            MoreData = 0x3CC,
            OutputOpen = 0x3C7,
            OutputClose = 0x3C8,
            OutputDone = 0x3C9
        }

        internal delegate void MidiInProc(IntPtr midiIn, MidiCallbackMessage message, IntPtr instance, IntPtr param1, IntPtr param2);

        internal delegate void MidiOutProc(IntPtr midiOut, MidiCallbackMessage message, IntPtr instance, IntPtr param1, IntPtr param2);
    }
}
