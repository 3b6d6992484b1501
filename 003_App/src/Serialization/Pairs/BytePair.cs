/*
 * Holds two single-byte values read after a kind and length, and writes them back after the
 * inherited kind and length.
 */
using System.IO;

namespace Serialization.Pairs
{
    internal class BytePair : Serialization.Elements.BinaryElement
    {
        private byte first;
        private byte second;

        public int First
        {
            get
            {
                return this.first;
            }
        }

        public int Second
        {
            get
            {
                return this.second;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Here base.ToString shows only the header and kind, because this subclass keeps no
            // raw body.
            return string.Format(
                "VoiceType = {0}, Gain = {1}, Crc = {2}",
                base.ToString(),
                (int)this.first,
                (int)this.second
            );
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public BytePair(BinaryReader br, int length)
        {
            // Reads exactly two bytes in order; the length argument is not consulted here, while
            // Read stores it as Size.
            this.first = br.ReadByte();
            this.second = br.ReadByte();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Serialize(
          ref long numberBytesToWrite,
          BinaryWriter bw
        )
        {
            // The base call writes the header, the kind byte and the stored Size; the two bytes
            // follow in the order the constructor read them.
            base.Serialize(ref numberBytesToWrite, bw);
            bw.Write(this.first);
            bw.Write(this.second);
        }
    }
}
