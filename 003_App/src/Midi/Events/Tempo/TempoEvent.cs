using System.Windows.Forms;
using System.IO;
using Serialization.Elements;
using Archive.Lookup;
namespace Midi.Events.Tempo {
    /// <summary>
    /// Describes the tempo of the sequence.
    /// </summary>
    internal class TempoEvent : BinaryElement {
        
        private int microsecondsPerBeat;
        
        /// <summary>
        /// convert to string.
        /// </summary>
        /// <returns>The description string.</returns>
        public override string ToString() {
            // Integer division truncates the shown beats per minute; a zero tempo throws
            // DivideByZeroException here.
            return string.Format((string)CryptoHelper.DecryptString(10804), base.ToString(), this.microsecondsPerBeat, 60000000 / this.microsecondsPerBeat);
        }
        
        public int GetMicrosecondsPerBeat() {
            return this.microsecondsPerBeat;
        }
        
        public void SetMicrosecondsPerBeat(int value) {
            this.microsecondsPerBeat = value;
        }
        
        public double GetBeatsPerMinute() {
            return 60000000.0 / this.microsecondsPerBeat;
        }
        
        public void SetBeatsPerMinute(double value) {
            // Truncates toward zero, so 120.0 BPM gives 500000 and 0.0 BPM overflows the cast.
            this.microsecondsPerBeat = (int)(60000000.0 / value);
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public TempoEvent(BinaryReader br, int length)
        {
            this.microsecondsPerBeat = br.ReadByte() << 16 | br.ReadByte() << 8 | br.ReadByte();
        }

        
        /// <summary>
        /// Writes the message to the binary file.
        /// </summary>
        /// <param name="trackLength">The track length.</param>
        /// <param name="trackBW">The binary file writer.</param>
        public override void Serialize(ref long trackLength, BinaryWriter trackBW) {
            // The common header must precede the payload bytes.
            base.Serialize(ref trackLength, trackBW);
            // The tempo is written as three bytes, most significant first, so only the low 24 bits
            // survive; 500000 becomes 07 A1 20.
            trackBW.Write((byte)((this.microsecondsPerBeat >> 16) & 255));
            trackBW.Write((byte)((this.microsecondsPerBeat >> 8) & 255));
            trackBW.Write((byte)(this.microsecondsPerBeat & 255));
        }
    }
}
