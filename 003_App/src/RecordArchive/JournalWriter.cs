namespace RecordArchive
{
    internal class JournalWriter : NAudio.Wave.WaveFileWriter
    {
        public JournalWriter(string path, NAudio.Wave.WaveFormat format) : base(path, format)
        {
        }
        internal static void AddEntry(object table, object entry)
        {
            ((Archive.EntryTable)table).AddEntry((Entry)entry);
        }
        internal static object GetBuffer(object table)
        {
            return ((Archive.EntryTable)table).Serialize();
        }
        internal static long SeekStream(object writer, int offset, System.IO.SeekOrigin origin)
        {
            return ((System.IO.BinaryWriter)writer).Seek(offset, origin);
        }
        internal static void WriteBytes(object writer, object buffer, int offset, int count)
        {
            ((System.IO.BinaryWriter)writer).Write((byte[])buffer, offset, count);
        }
        internal static object GetBaseStream(object writer)
        {
            return ((System.IO.BinaryWriter)writer).BaseStream;
        }
        internal static long GetStreamLength(object stream)
        {
            return ((System.IO.Stream)stream).Length;
        }
        internal static void WriteInt(object writer, int value)
        {
            ((System.IO.BinaryWriter)writer).Write(value);
        }

        private object entryTable;

        /// <summary>
        /// Adds an entry to the journal written with the file
        /// </summary>
        /// <param name="id">Numeric value of the entry</param>
        /// <param name="text">Text of the entry</param>
        public   void AppendEntry (int id, string text)
        {
            // The table is created lazily, so a file with no entries gets no journal block and its
            // size field is left as the base writer set it.
            if (entryTable == null) 
                entryTable = new Archive.EntryTable();
            
            AddEntry(entryTable, new Entry(id, text));
        }
      
        /// <summary>
        /// Appends the journal entries and updates the size field at offset 4
        /// </summary>
        private void WriteEntries (System.IO.BinaryWriter e) {
            if (entryTable != null) 
            {
                byte[] byteArr = (byte[])GetBuffer(entryTable);
                int i = byteArr.Length;
                // seek to the end of the file
                SeekStream (e, 0, System.IO.SeekOrigin.End);
                WriteBytes (e , byteArr , 0 , i);
                // Offset 4 holds the size field; this moves the writer there after appending.
                SeekStream (e, 4, System.IO.SeekOrigin.Begin);
                // The size field excludes the first 8 bytes (tag and size), so a 1000-byte stream
                // stores 992; the cast to int limits this to files under 2 GB.
                WriteInt(e, (int)(GetStreamLength(GetBaseStream(e)) - 8));
            }
        }
          
        /// <summary>
        /// Updates the header with file size information
        /// </summary>
        protected override   void UpdateHeader (System.IO.BinaryWriter e) {
            // The base header must be written first so the size computed afterwards covers the
            // appended journal and is not overwritten.
            base.UpdateHeader (e);
            WriteEntries (e);
        }
    }
}
