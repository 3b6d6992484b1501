/*
 * Holds two values, Major and Minor, each limited to 0 through 127, on top of a FieldRecord base,
 * and turns them into text and bytes. Every piece of text, including error messages, format
 * strings and both name tables, is fetched by numeric id through LookupString. MonthName picks a
 * name from one of two tables depending on GetChannel(), ToString builds on it, and Serialize
 * appends the two values after whatever the base writes.
 */
using System;
using System.IO;

using Archive.Lookup;
using Midi.Base;

namespace Versioning
{
    internal class VersionInfo : FieldRecord
    {
        /// <summary>
        /// Both fields start at 0 and are only changed through the range-checked setters, so they
        /// always fit in one byte when Serialize casts them.
        /// </summary>
        private int major;
        private int minor;
        /// <summary>
        /// Twelve entries, indexed by major % 12 in MonthName; built once when the type is first
        /// used, so a throwing lookup here fails type initialization rather than a single call.
        /// </summary>
        private static readonly string[] NoteNames = new string[]
        {
            LookupString(6142),
            LookupString(6148),
            LookupString(6156),
            LookupString(6162),
            LookupString(6170),
            LookupString(6176),
            LookupString(6182),
            LookupString(6190),
            LookupString(6196),
            LookupString(6204),
            LookupString(6210),
            LookupString(6218)
        };

        public override int GetHashCode()
        {
            // Shifts keep the two values in separate byte ranges before adding them to the base
            // hash; for example major 60 and minor 100 add 60 << 8 = 15360 and 100 << 16 =
            // 6553600, giving the base hash plus 6568960.
            return base.GetHashCode() + (this.major << 8) + (this.minor << 16);
        }

        public virtual int Major
        {
            get
            {
                return this.major;
            }
            set
            {
                // Rejects anything outside 0 through 127, so a value such as 128 throws instead of
                // being stored, which keeps MonthName's index and the written byte within range.
                if (value < 0 || value > 127)
                {
                    throw new ArgumentOutOfRangeException(LookupString(2112), LookupString(4684));
                }
                this.major = value;
            }
        }

        public int Minor
        {
            get
            {
                return this.minor;
            }
            set
            {
                // Same 0 through 127 bound as Major, with its own message id passed to the
                // exception.
                if (value < 0 || value > 127)
                {
                    throw new ArgumentOutOfRangeException(LookupString(2112), LookupString(4764));
                }
                this.minor = value;
            }
        }

        public string MonthName
        {
            get
            {
                // When GetChannel() returns 16 or 10, the name comes from the percussion table
                // instead of the pitch table.
                if (this.GetChannel() == 16 || this.GetChannel() == 10)
                {
                    return GetPercussionName(this.major);
                }
                // Splits major into a table index and a quotient; for major 61 this gives
                // NoteNames[1] and 5, and across the allowed range the quotient runs from 0 to 10.
                return string.Format(LookupString(6092), NoteNames[this.major % 12], this.major / 12);
            }
        }

        private static string GetPercussionName(int key)
        {
            string result;
            // Keys 35 through 81 each map to their own looked-up string; any other key, including
            // every valid Major below 35 or above 81, falls to the default case.
            switch (key)
            {
                case 35:
                    result = LookupString(4838);
                    break;
                case 36:
                    result = LookupString(4878);
                    break;
                case 37:
                    result = LookupString(4904);
                    break;
                case 38:
                    result = LookupString(4928);
                    break;
                case 39:
                    result = LookupString(4960);
                    break;
                case 40:
                    result = LookupString(4982);
                    break;
                case 41:
                    result = LookupString(5014);
                    break;
                case 42:
                    result = LookupString(5044);
                    break;
                case 43:
                    result = LookupString(5074);
                    break;
                case 44:
                    result = LookupString(5106);
                    break;
                case 45:
                    result = LookupString(5134);
                    break;
                case 46:
                    result = LookupString(5152);
                    break;
                case 47:
                    result = LookupString(5178);
                    break;
                case 48:
                    result = LookupString(5204);
                    break;
                case 49:
                    result = LookupString(5228);
                    break;
                case 50:
                    result = LookupString(5260);
                    break;
                case 51:
                    result = LookupString(5280);
                    break;
                case 52:
                    result = LookupString(5310);
                    break;
                case 53:
                    result = LookupString(5342);
                    break;
                case 54:
                    result = LookupString(5364);
                    break;
                case 55:
                    result = LookupString(5388);
                    break;
                case 56:
                    result = LookupString(5418);
                    break;
                case 57:
                    result = LookupString(5436);
                    break;
                case 58:
                    result = LookupString(5468);
                    break;
                case 59:
                    result = LookupString(5490);
                    break;
                case 60:
                    result = LookupString(5520);
                    break;
                case 61:
                    result = LookupString(5540);
                    break;
                case 62:
                    result = LookupString(5562);
                    break;
                case 63:
                    result = LookupString(5592);
                    break;
                case 64:
                    result = LookupString(5622);
                    break;
                case 65:
                    result = LookupString(5644);
                    break;
                case 66:
                    result = LookupString(5672);
                    break;
                case 67:
                    result = LookupString(5698);
                    break;
                case 68:
                    result = LookupString(5722);
                    break;
                case 69:
                    result = LookupString(5744);
                    break;
                case 70:
                    result = LookupString(5760);
                    break;
                case 71:
                    result = LookupString(5778);
                    break;
                case 72:
                    result = LookupString(5808);
                    break;
                case 73:
                    result = LookupString(5836);
                    break;
                case 74:
                    result = LookupString(5862);
                    break;
                case 75:
                    result = LookupString(5886);
                    break;
                case 76:
                    result = LookupString(5902);
                    break;
                case 77:
                    result = LookupString(5932);
                    break;
                case 78:
                    result = LookupString(5964);
                    break;
                case 79:
                    result = LookupString(5988);
                    break;
                case 80:
                    result = LookupString(6012);
                    break;
                case 81:
                    result = LookupString(6042);
                    break;
                default:
                    // The key itself is formatted into the looked-up pattern, so unmapped keys
                    // still yield text rather than an exception.
                    result = string.Format(LookupString(6072), key);
                    break;
            }
            return result;
        }

        public override string ToString()
        {
            // Goes through the MonthName property, so the table chosen depends on GetChannel() at
            // the time of the call, and Minor is passed as a number.
            return string.Format(LookupString(6108), base.ToString(), this.MonthName, this.Minor);
        }

        public override void Serialize(ref long position, BinaryWriter writer)
        {
            // The base writes first and the two single bytes follow it, major before minor, so any
            // reader must consume them in that same order after the base's data.
            base.Serialize(ref position, writer);
            writer.Write((byte)this.major);
            writer.Write((byte)this.minor);
        }

        internal static string LookupString(int id)
        {
            // Returns whatever DecryptString gives for the id, cast to string; an id that yields a
            // non-string object makes the cast throw.
            return (string)CryptoHelper.DecryptString(id);
        }
    }
}
