using System.Windows.Forms;
using System.IO;
using Serialization.Elements;
using Archive.Lookup;
namespace Midi.Events.TimeSignature {
    /// <summary>
    /// A general time signature description includes four information: numerator, denominator, MIDI clocks per metronome click,
    /// how many thirty-second (32th) notes per 24 MIDI clocks.
    /// </summary>
    internal class TimeSignatureEvent : BinaryElement {
        
        private byte numerator;
        
        /// <summary>
        /// Stored as a power of two, so 2 means a quarter-note denominator and 3 an eighth.
        /// </summary>
        private byte denominatorPower;
        
        private byte clocksPerClick;
        
        private byte thirtySecondsPerQuarter;
        
        /// <summary>
        /// The getters widen the stored bytes to int; there are no setters, so values come only
        /// from this class.
        /// </summary>
        public int GetNumerator() {
            return this.numerator;
        }
        
        public int GetDenominatorPower() {
            return this.denominatorPower;
        }
        
        public int GetClocksPerClick() {
            return this.clocksPerClick;
        }
        
        public int GetThirtySecondsPerQuarter() {
            return this.thirtySecondsPerQuarter;
        }
        
        public string DescribeSignature() {
            // Any power outside 1 to 5 keeps this generic text built from the raw power.
            string denomString = string.Format((string)CryptoHelper.DecryptString(10944), this.denominatorPower);
            // Powers 1 through 5 get fixed names, covering half notes down to thirty-second notes.
            switch (this.denominatorPower) {
                case 1:
                    denomString = (string)CryptoHelper.DecryptString(10974);
                    break;
                case 2:
                    denomString = (string)CryptoHelper.DecryptString(10980);
                    break;
                case 3:
                    denomString = (string)CryptoHelper.DecryptString(10986);
                    break;
                case 4:
                    denomString = (string)CryptoHelper.DecryptString(10992);
                    break;
                case 5:
                    denomString = (string)CryptoHelper.DecryptString(11000);
                    break;
            }
            // The result pairs the numerator with the denominator text, for example 6 with the
            // eighth-note name.
            return string.Format((string)CryptoHelper.DecryptString(11008), this.numerator, denomString);
        }
        
        /// <summary>
        /// converts to string.
        /// </summary>
        /// <returns>The description string.</returns>
        public override string ToString() {
            return string.Format((string)CryptoHelper.DecryptString(11026), new object[] {
                        base.ToString(),
                        this.DescribeSignature(),
                        this.clocksPerClick,
                        this.thirtySecondsPerQuarter});
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public TimeSignatureEvent(BinaryReader br, int length)
        {
            this.numerator = br.ReadByte();
            this.denominatorPower = br.ReadByte();
            this.clocksPerClick = br.ReadByte();
            this.thirtySecondsPerQuarter = br.ReadByte();
        }

        
        /// <summary>
        /// Writes the message to the binary file.
        /// </summary>
        /// <param name="trackLength">The track length.</param>
        /// <param name="trackBW">The binary file writer.</param>
        public override void Serialize(ref long trackLength, BinaryWriter trackBW) {
            // The four payload bytes follow the header in fixed order: numerator, denominator
            // power, clocks per click, thirty-seconds per quarter.
            base.Serialize(ref trackLength, trackBW);
            // Each field is a byte, so BinaryWriter writes exactly one byte apiece and no range
            // check is needed.
            trackBW.Write(this.numerator);
            trackBW.Write(this.denominatorPower);
            trackBW.Write(this.clocksPerClick);
            trackBW.Write(this.thirtySecondsPerQuarter);
        }
    }
}
