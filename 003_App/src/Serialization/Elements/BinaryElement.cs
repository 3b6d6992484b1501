/*
 * Reads and writes one typed record laid out as a kind byte, a length, then a body. Read picks the
 * body parser from the kind: known kinds go to subclasses that read their own fields, and unknown
 * kinds are kept as raw bytes. Read then stamps the kind and length on whichever object it built.
 * Serialize writes the base output, the kind byte, the length and any raw bytes, so subclasses
 * append their fields after calling it.
 */
using System;
using System.IO;
using System.Text;

namespace Serialization.Elements
{
    internal class BinaryElement : Midi.Base.FieldRecord
    {
        private NAudio.Midi.MetaEventType kind;
        /// <summary>
        /// Body length as read; Serialize writes it back as is rather than recomputing it from the
        /// body.
        /// </summary>
        internal int Size;
        /// <summary>
        /// Raw body, set only for kinds without a dedicated subclass; it stays null for subclasses
        /// and the end-of-track kind, and Serialize and ToString depend on that.
        /// </summary>
        private byte[] data;

        public NAudio.Midi.MetaEventType Kind
        {
            get
            {
                return this.kind;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected BinaryElement()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static BinaryElement Read(
          BinaryReader br
        )
        {
            NAudio.Midi.MetaEventType result;
            int num;
            BinaryElement element;
            byte b;

            // The order of reads matters: the kind byte comes first, then the length, then the
            // body that the chosen branch consumes.
            result = (NAudio.Midi.MetaEventType)br.ReadByte();
            num = Midi.Base.FieldRecord.ReadLength(br);
            // This plain instance is kept only by the end-of-track and fallback branches; every
            // other branch replaces it.
            element = new BinaryElement();
            b = (byte)result;

            if (result == NAudio.Midi.MetaEventType.TrackSequenceNumber)
            {
                element = new Midi.Events.SequenceNumber.SequenceNumberEvent(br, num);
            }
            else if (b <= 9)
            {
                // Reached only for byte values of 9 or below other than the sequence-number kind,
                // which the branch before already took.
                element = new Midi.Events.Text.TextEvent(br, num);
            }
            else if (result == NAudio.Midi.MetaEventType.EndTrack)
            {
                // The end-of-track kind must carry no body; any length other than zero is treated as malformed.
                if (num != 0)
                {
                    throw new FormatException((string)Archive.Lookup.CryptoHelper.DecryptString(2714));
                }
            }
            else if (result == NAudio.Midi.MetaEventType.SetTempo)
            {
                element = new Midi.Events.Tempo.TempoEvent(br, num);
            }
            else if (result == NAudio.Midi.MetaEventType.SmpteOffset)
            {
                element = new RecordCodec.FiveByteRecord(br, num);
            }
            else if (result == NAudio.Midi.MetaEventType.TimeSignature)
            {
                element = new Midi.Events.TimeSignature.TimeSignatureEvent(br, num);
            }
            else if (result == NAudio.Midi.MetaEventType.KeySignature)
            {
                element = new Serialization.Pairs.BytePair(br, num);
            }
            else if (result == NAudio.Midi.MetaEventType.SequencerSpecific)
            {
                element = new BlobCodec.ByteBlob(br, num);
            }
            else
            {
                // Near the end of the stream ReadBytes can return fewer bytes than asked, so a
                // short array means the record was truncated.
                element.data = br.ReadBytes(num);
                if (element.data.Length != num)
                {
                    throw new FormatException((string)Archive.Lookup.CryptoHelper.DecryptString(2750));
                }
            }

            // This runs after every branch, so subclass instances also carry the kind and length
            // that Serialize writes.
            element.kind = result;
            element.Size = num;
            return element;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            StringBuilder stringBuilder;
            byte[] array;

            // Subclass and end-of-track instances have no raw body, so only the header and kind
            // are shown.
            if (this.data == null)
            {
                return string.Format("{0}({1})", this.Header(), this.kind);
            }

            stringBuilder = new StringBuilder();
            array = this.data;
            for (int num = 0; num < array.Length; num++)
            {
                // There is no zero padding, so bytes 0x0A and 0xFF print as <0xA><0xFF>.
                stringBuilder.AppendFormat("<0x{0:X}>", array[num]);
            }
            return string.Format("{0}({1})={2}", this.Header(), this.kind, stringBuilder.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Serialize(
          ref long numberBytesToWrite,
          BinaryWriter bw
        )
        {
            base.Serialize(ref numberBytesToWrite, bw);
            bw.Write((byte)this.kind);
            Midi.Base.FieldRecord.WriteLength(bw, this.Size);
            // Subclasses leave data null and write their own body after this call returns.
            if (this.data != null)
            {
                bw.Write(this.data, 0, this.data.Length);
            }
        }
    }
}
