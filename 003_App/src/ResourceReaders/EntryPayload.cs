/*
 * Reads the entry's tag, throws InvalidDataException naming it unless it equals an expected value,
 * then stores the entry's data for Payload to return as bytes.
 */
using System.IO;
using Archive.Lookup;
using ResourceArchive;

namespace ResourceReaders
{
    internal partial class EntryPayload
    {
        private object buffer;
        public EntryPayload(ResourceEntry e)
        {
            InitializeInstance(this);
            string tag = e.ReadTag();
            if (tag != (string)CryptoHelper.DecryptString(20554))
            {
                throw new InvalidDataException(string.Format((string)CryptoHelper.DecryptString(20566), tag));
            }
            // Reached only after the tag check passes, so mismatched entries never set buffer.
            buffer = e.ReadData();
        }
        public byte[] Payload
        {
            get
            {
                return (byte[])buffer;
            }
        }
    }
}
