using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Serialization.Elements;
using Archive.Lookup;

namespace Midi.Events.Text {
    /// <summary>
    /// Describes a text meta event.
    /// </summary>
    internal class TextEvent : BinaryElement {
        
        private string text;
        
        /// <summary>
        /// Sets/gets the text.
        /// </summary>
        public string Text {
            get {
                return this.text;
            }
            set {
                this.text = value;
                // Size counts characters, not encoded bytes, so it only matches the written data
                // when the encoding yields one byte per character.
                this.Size = this.text.Length;
            }
        }
        
        /// <summary>
        /// convert to string.
        /// </summary>
        /// <returns>The description string.</returns>
        public override string ToString() {
            return string.Format((string)CryptoHelper.DecryptString(994), base.ToString(), this.text);
        }
        /// <summary>
        /// Reads the body that Serialize writes; length is the body's size.
        /// </summary>
        public TextEvent(BinaryReader br, int length)
        {
            this.text = NAudio.Utils.ByteEncoding.Instance.GetString(br.ReadBytes(length));
        }

        
        /// <summary>
        /// Writes the message to the binary file.
        /// </summary>
        /// <param name="trackLength">The track length.</param>
        /// <param name="trackBW">The binary file writer.</param>
        public override void Serialize(ref long trackLength, BinaryWriter trackBW) {
            // The header goes first, then the encoded text with no terminator or length prefix of
            // its own.
            base.Serialize(ref trackLength, trackBW);
            System.Text.Encoding encoding = NAudio.Utils.ByteEncoding.Instance;
            // A null text throws here; Text's setter already throws on null because it reads
            // Length.
            byte[] data = encoding.GetBytes(this.text);
            trackBW.Write(data);
        }
    }
}
