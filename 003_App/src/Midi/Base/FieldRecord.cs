using System.IO;

namespace Midi.Base
{
    /// <summary>
    /// The base of the MIDI events: absolute time, channel and command code, the variable-length
    /// quantities of the format, and the export of delta time and status byte.
    /// </summary>
    internal class FieldRecord
    {
        internal long AbsoluteTime;
        internal int Channel = 1;
        internal byte CommandCode = 0xFF;

        /// <summary>Reads a variable-length quantity: 7 bits a byte, high bit set on all but the last.</summary>
        internal static int ReadLength(BinaryReader reader)
        {
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                byte b = reader.ReadByte();
                value = (value << 7) | (b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    return value;
                }
            }
            throw new InvalidDataException("A variable-length quantity is longer than four bytes.");
        }

        internal static void WriteLength(BinaryWriter writer, int value)
        {
            int groups = 1;
            while (groups < 4 && value >> (7 * groups) != 0)
            {
                groups++;
            }
            for (int i = groups - 1; i >= 0; i--)
            {
                writer.Write((byte)(((value >> (7 * i)) & 0x7F) | (i > 0 ? 0x80 : 0)));
            }
        }

        /// <summary>
        /// Writes the time since absoluteTime and the status byte, and moves absoluteTime on to this event.
        /// </summary>
        public virtual void Serialize(ref long absoluteTime, BinaryWriter writer)
        {
            WriteLength(writer, (int)(AbsoluteTime - absoluteTime));
            absoluteTime = AbsoluteTime;
            writer.Write((byte)ComputeSize());
        }

        public virtual void WriteTo(ref long absoluteTime, BinaryWriter writer)
        {
            Serialize(ref absoluteTime, writer);
        }

        /// <summary>
        /// The event as a short message: the status byte in the low byte, to which an event adds
        /// its data bytes at bits 8 and 16.
        /// </summary>
        public virtual int ComputeSize()
        {
            return CommandCode == 0xFF || CommandCode == 0xF0 ? CommandCode : CommandCode | (Channel - 1);
        }

        public string Header()
        {
            return AbsoluteTime + " " + CommandCode.ToString("X2");
        }

        /// <summary>The absolute time.</summary>
        public long GetAbsoluteTime()
        {
            return AbsoluteTime;
        }

        /// <summary>The channel, 1 to 16.</summary>
        public int GetChannel()
        {
            return Channel;
        }
    }
}
