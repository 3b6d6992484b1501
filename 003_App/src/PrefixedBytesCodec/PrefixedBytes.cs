/*
 * Holds a byte payload that ends in a 247 byte. ReadFrom collects bytes from a BinaryReader until
 * it meets 247 and keeps them without it, and WriteTo writes the base fields, the payload, then
 * 247. ReadFrom reads no base fields, only the payload and its end byte. ToString formats each
 * byte and combines them with the value of GetAbsoluteTime and the payload length.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PrefixedBytesCodec
{
    internal class PrefixedBytes : Midi.Base.FieldRecord
    {
        static PrefixedBytes()
        {
            InitializeStatics();
        }

        internal static PrefixedBytes ReadFrom(object e)
        {
            PrefixedBytes result = new PrefixedBytes();
            List<byte> list = new List<byte>();
            bool cb = true;
            // The loop leaves only through the break on 247; at the end of the stream ReadByte
            // throws EndOfStreamException instead.
            while (cb)
            {
                byte b = ReadByteFrom(e);
                if (b == 247)
                {
                    // The end byte is not kept, so reading the bytes 1, 2, 247 yields a 2-byte
                    // payload of 1 and 2.
                    result.content = ToByteArray(list);
                    break;
                }
                // A payload byte equal to 247 would end reading early, so a round trip holds only
                // for payloads that contain no 247.
                list.Add(b);
            }
            return result;
        }

        public override string ToString()
        {
            byte[] array = (byte[])content;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (byte value in array)
            {
                AppendFormatted(stringBuilder, LookupString(2828), value);
            }
            return (string)FormatString(LookupString(10706), GetAbsoluteTime(), array.Length, stringBuilder.ToString());
        }

        public override void WriteTo(ref long e, BinaryWriter o)
        {
            base.WriteTo(ref e, o);
            WriteBytes(o, content, 0, ((byte[])content).Length);
            // The end byte that ReadFrom stops on; without it ReadFrom would read on into whatever
            // data follows.
            WriteByte(o, 247);
        }

        public PrefixedBytes()
        {
            InitializeInstance();
        }

        internal static byte ReadByteFrom(object reader)
        {
            return ((BinaryReader)reader).ReadByte();
        }

        internal static object ToByteArray(object list)
        {
            return ((List<byte>)list).ToArray();
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        internal static object LookupString(int id)
        {
            return Archive.Lookup.CryptoHelper.DecryptString(id);
        }

        internal static object AppendFormatted(object builder, object format, object arg)
        {
            return ((StringBuilder)builder).AppendFormat((string)format, arg);
        }

        internal static object FormatString(object e, object o, object s, object @as)
        {
            return string.Format((string)e, o, s, @as);
        }

        internal static void WriteBytes(object writer, object bytes, int offset, int count)
        {
            ((BinaryWriter)writer).Write((byte[])bytes, offset, count);
        }

        internal static void WriteByte(object writer, byte value)
        {
            ((BinaryWriter)writer).Write(value);
        }

        internal static void InitializeInstance()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static void InitializeStatics()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }

        /// <summary>
        /// The payload as a byte array held as object; the constructor does not set it, so it stays
        /// null until ReadFrom assigns it.
        /// </summary>
        private object content;
    }
}
