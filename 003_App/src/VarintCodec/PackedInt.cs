/*
 * Holds a 14-bit value split into two 7-bit bytes. The Value setter accepts only 0 to 0x3FFF, and
 * WriteTo writes the base fields, then the low seven bits, then the high seven. ComputeSize packs
 * the same two parts above the base result. ToString shows the value and the value minus 8192.
 */
using System;
using System.IO;

namespace VarintCodec
{
    internal class PackedInt : Midi.Base.FieldRecord
    {
        /// <summary>
        /// Starts at 0 and changes only through the Value setter, so it stays within 0 to 0x3FFF.
        /// </summary>
        private int currentValue;

        static PackedInt()
        {
            InitializeStatics();
        }

        public override string ToString()
        {
            // The third argument is offset by 8192: 8192 shows as 0, 0 as -8192 and 16383 as 8191.
            return (string)FormatString(LookupString(10418), base.ToString(), currentValue, currentValue - 8192);
        }

        public int Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                // The accepted range is 0 to 0x3FFF, what two 7-bit bytes hold.
                if (value < 0 || value > 0x3FFF)
                {
                    // A value out of range throws and leaves the stored value unchanged.
                    throw new ArgumentOutOfRangeException((string)LookupString(2112), (string)LookupString(10460));
                }
                currentValue = value;
            }
        }

        public override int ComputeSize()
        {
            // The packed short message: the base's status byte, then the two 7-bit parts as the
            // data bytes at bits 8 and 16, in the order WriteTo writes them; 200 gives 72<<8 plus
            // 1<<16.
            return base.ComputeSize() + ((currentValue & 0x7F) << 8) + ((currentValue >> 7 & 0x7F) << 16);
        }

        public override void WriteTo(ref long e, BinaryWriter o)
        {
            base.WriteTo(ref e, o);
            // The low part goes first: 300 writes 44 (300 & 0x7F) and then 2 (300 >> 7), and both
            // bytes stay under 128.
            WriteByte(o, (byte)(currentValue & 0x7F));
            WriteByte(o, (byte)(currentValue >> 7 & 0x7F));
        }

        internal static void RunInitializer()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static byte ReadByteFrom(object reader)
        {
            return ((BinaryReader)reader).ReadByte();
        }

        internal static object LookupString(int id)
        {
            return Archive.Lookup.CryptoHelper.DecryptString(id);
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        internal static object FormatString(object format, object arg0, object arg1, object arg2)
        {
            return string.Format((string)format, arg0, arg1, arg2);
        }

        internal static void WriteByte(object writer, byte value)
        {
            ((BinaryWriter)writer).Write(value);
        }

        internal static void InitializeStatics()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
