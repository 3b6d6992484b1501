/*
 * Holds five single-byte values kept in a fixed order. The constructor reads them one by one from
 * a BinaryReader, Serialize writes the base element and then the same five bytes in the same
 * order, and ToString formats the base text with all five. The properties widen each byte to int,
 * so every value read back lies between 0 and 255.
 */
using System.IO;

namespace RecordCodec
{
    internal class FiveByteRecord : Serialization.Elements.BinaryElement
    {
        /// <summary>
        /// The fields keep the order of the body: first is read and written first, fifth last.
        /// </summary>
        private byte first;

        private byte second;

        private byte third;

        private byte fourth;

        private byte fifth;

        /// <summary>
        /// Runs once, before the type is first used, so EnsureInitialized happens before any member
        /// runs.
        /// </summary>
        static FiveByteRecord()
        {
            InitializeStatics();
        }

        public int First
        {
            get
            {
                return first;
            }
        }

        public int Second
        {
            get
            {
                return second;
            }
        }

        public int Third
        {
            get
            {
                return third;
            }
        }

        public int Fourth
        {
            get
            {
                return fourth;
            }
        }

        public int Fifth
        {
            get
            {
                return fifth;
            }
        }

        public override string ToString()
        {
            // The array holds six arguments: index 0 is the base text and indexes 1 to 5 are the
            // bytes in order.
            return (string)FormatArgs(LookupString(10656), new object[]
            {
                base.ToString(),
                first,
                second,
                third,
                fourth,
                fifth
            });
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public FiveByteRecord(BinaryReader br, int length)
        {
            // length is not consulted; exactly five bytes are taken, and ReadByte throws
            // EndOfStreamException if fewer remain.
            this.first = br.ReadByte();
            this.second = br.ReadByte();
            this.third = br.ReadByte();
            this.fourth = br.ReadByte();
            this.fifth = br.ReadByte();
        }


        public override void Serialize(ref long e, BinaryWriter o)
        {
            // The base output comes first; the constructor reads only the five bytes that follow
            // it.
            base.Serialize(ref e, o);
            // The body is five bytes for every record, whatever values the fields hold.
            WriteByte(o, first);
            WriteByte(o, second);
            WriteByte(o, third);
            WriteByte(o, fourth);
            WriteByte(o, fifth);
        }

        internal static void RunInitializer()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static object LookupString(int id)
        {
            return Archive.Lookup.CryptoHelper.DecryptString(id);
        }

        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        internal static byte ReadByteFrom(object reader)
        {
            return ((BinaryReader)reader).ReadByte();
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        internal static object FormatArgs(object format, object args)
        {
            return string.Format((string)format, (object[])args);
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
