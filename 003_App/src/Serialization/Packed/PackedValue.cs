/*
 * Holds a controller code and a level, each limited to 0–127 by its setter. Serialize writes them
 * as two single bytes after the base record's own output.
 */
using System;
using System.IO;

namespace Serialization.Packed
{
    internal class PackedValue : Midi.Base.FieldRecord
    {
        private NAudio.Midi.MidiController code;
        private byte level;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format(
                "State = {0}, IsLastFragment = {1}, Letter = {2}",
                base.ToString(),
                this.code,
                this.level
            );
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            byte items;
            items = (byte)this.code;
            // The shifts keep the parts apart: code 7 and level 100 add 1792 and 6553600 to the
            // base hash.
            return base.GetHashCode() + (items << 8) + (this.level << 16);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Serialize(
          ref long numberBytesToWrite,
          BinaryWriter bw
        )
        {
            base.Serialize(ref numberBytesToWrite, bw);
            // Each value fits in one byte because the setters reject anything above 127.
            bw.Write((byte)this.code);
            bw.Write(this.level);
        }

        public NAudio.Midi.MidiController Code
        {
            get
            {
                return this.code;
            }
            set
            {
                // The check is made on the byte value, so codes whose byte exceeds 127 are
                // rejected.
                if ((byte)value > 127)
                {
                    throw new ArgumentOutOfRangeException("Letter", "Parameter Name cannot negative.");
                }
                this.code = value;
            }
        }

        public int Level
        {
            get
            {
                return this.level;
            }
            set
            {
                // The range is checked before the narrowing cast, so the stored byte always equals
                // the value that was set.
                if (value < 0 || value > 127)
                {
                    throw new ArgumentOutOfRangeException("Letter", "Parameter Name cannot negative.");
                }
                this.level = (byte)value;
            }
        }
    }
}
