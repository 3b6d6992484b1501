/*
 * Holds a raw byte payload as a binary element. The constructor reads exactly the caller's length
 * of bytes from a BinaryReader. Serialize writes the base element and then the payload with no
 * count in front, and ToString renders the base text followed by every byte. Reading back
 * therefore depends on the caller knowing the payload size, and the Data setter keeps Size matched
 * to the array it stores. Text formats come from LookupString.
 */
using System.IO;
using System.Text;

namespace BlobCodec
{
    internal class ByteBlob : Serialization.Elements.BinaryElement
    {
        /// <summary>
        /// The payload; its length is what Serialize writes after the base element and what Size
        /// mirrors when set through Data.
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Runs once, before the type is first used, so EnsureInitialized happens before any member
        /// runs.
        /// </summary>
        static ByteBlob()
        {
            InitializeStatics();
        }

        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
                // Size follows the new array, so assigning a 3-byte payload sets Size to 3.
                Size = data.Length;
            }
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            AppendString(stringBuilder, base.ToString());
            AppendString(stringBuilder, LookupString(10550));
            byte[] array = (byte[])data;
            for (int i = 0; i < array.Length; i++)
            {
                byte value = array[i];
                AppendFormatted(stringBuilder, LookupString(2828), value);
            }
            // An empty array leaves no separator to trim; a null payload throws before reaching here.
            if (array.Length > 0)
            {
                // Drops the one trailing character the last formatted byte leaves, so the text
                // ends on the final byte.
                SetLength(stringBuilder, GetLength(stringBuilder) - 1);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public ByteBlob(BinaryReader br, int length)
        {
            // ReadBytes returns a shorter array rather than throwing if the stream ends before
            // length bytes are read.
            this.data = br.ReadBytes(length);
        }


        public override void Serialize(ref long e, BinaryWriter o)
        {
            base.Serialize(ref e, o);
            // No count is written, so a reader must get the size from elsewhere, as the
            // constructor's length argument does.
            WriteBytes(o, data);
        }

        internal static void RunInitializer()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static object ReadBytesFrom(object reader, int count)
        {
            return ((BinaryReader)reader).ReadBytes(count);
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        internal static object AppendString(object builder, object text)
        {
            return ((StringBuilder)builder).Append((string)text);
        }

        internal static object LookupString(int id)
        {
            // Every format string used in ToString comes through here by numeric id.
            return Archive.Lookup.CryptoHelper.DecryptString(id);
        }

        internal static object AppendFormatted(object builder, object format, object arg)
        {
            return ((StringBuilder)builder).AppendFormat((string)format, arg);
        }

        internal static int GetLength(object builder)
        {
            return ((StringBuilder)builder).Length;
        }

        internal static void SetLength(object builder, int length)
        {
            ((StringBuilder)builder).Length = length;
        }

        internal static void WriteBytes(object writer, object bytes)
        {
            ((BinaryWriter)writer).Write((byte[])bytes);
        }

        internal static void InitializeStatics()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
