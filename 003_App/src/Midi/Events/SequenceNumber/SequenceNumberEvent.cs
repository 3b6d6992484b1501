using System.Windows.Forms;
using System.IO;
using Serialization.Elements;
using Archive.Lookup;
namespace Midi.Events.SequenceNumber {
    /// <summary>
    /// Describes the sequence number.
    /// </summary>
    internal class SequenceNumberEvent : BinaryElement {
        
        /// <summary>
        /// Unsigned 16-bit, so any value fits the two bytes written.
        /// </summary>
        private ushort sequenceNumber;
        
        /// <summary>
        /// convert to string.
        /// </summary>
        /// <returns>The description string.</returns>
        public override string ToString() {
            return string.Format((string)CryptoHelper.DecryptString(994), base.ToString(), this.sequenceNumber);
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public SequenceNumberEvent(BinaryReader br, int length)
        {
            this.sequenceNumber = (ushort)(br.ReadByte() << 8 | br.ReadByte());
        }

        
        /// <summary>
        /// Writes the message to the binary file.
        /// </summary>
        /// <param name="trackLength">The track length.</param>
        /// <param name="trackBW">The binary file writer.</param>
        public override void Serialize(ref long trackLength, BinaryWriter trackBW) {
            // The header must be written before the two number bytes.
            base.Serialize(ref trackLength, trackBW);
            // Big-endian order: high byte first, so 258 becomes 01 02.
            trackBW.Write((byte)((this.sequenceNumber >> 8) & 255));
            trackBW.Write((byte)(this.sequenceNumber & 255));
        }
    }
}
