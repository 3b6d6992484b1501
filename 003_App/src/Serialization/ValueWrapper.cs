using System.IO;

namespace Serialization
{
    /// <summary>
    /// The small block header before each part of the map file: a 32-bit length and that many
    /// bytes of name or data.
    /// </summary>
    internal class ValueWrapper
    {
        private readonly byte[] data;

        private ValueWrapper(byte[] data)
        {
            this.data = data;
        }

        internal static ValueWrapper Read(BinaryReader reader)
        {
            return new ValueWrapper(reader.ReadBytes(reader.ReadInt32()));
        }

        /// <summary>The length of the block.</summary>
        internal int GetLength()
        {
            return data.Length;
        }

        public override string ToString()
        {
            return NAudio.Utils.ByteEncoding.Instance.GetString(data);
        }
    }
}
