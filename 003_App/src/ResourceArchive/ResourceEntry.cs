using System;
using System.IO;
using System.Text;
using App.Serialization.Core;
using ArchiveTypes;

namespace ResourceArchive
{
    internal partial class ResourceEntry
    {
        private object m_mainFolder;
        private uint m_mainFolderSize;
        private long m_mainFolderOffset;
        private BinaryReader m_reader;
        /// <summary>
        /// Expects a BinaryReader positioned at a block header; reads the 4-byte tag and 4-byte
        /// size, leaving the stream at the block's first data byte.
        /// </summary>
        internal static ResourceEntry ReadFrom(object e)
        {
            ResourceEntry o = new ResourceEntry((BinaryReader)e);
            o.Read();
            return o;
        }
        private ResourceEntry(BinaryReader e)
        {
            InitializeInstance(this);
            m_reader = e;
            m_mainFolder = "7z connector v1.0 - MainCompressedFolder";
            m_mainFolderSize = 0u;
            m_mainFolderOffset = 0L;
        }
        public string ReadTag()
        {
            // Consumes exactly four bytes; fewer means the stream ended inside a tag.
            byte[] e = m_reader.ReadBytes(4);
            if (e.Length != 4)
            {
                throw new InvalidDataException("binary with size is too small ( < 4)");
            }
            return NAudio.Utils.ByteEncoding.Instance.GetString(e, 0, e.Length);
        }
        private void Read()
        {
            m_mainFolder = ReadTag();
            m_mainFolderSize = m_reader.ReadUInt32();
            // Records where data begins, so ReadData and ReadRecord can seek back here after the
            // stream has moved on.
            m_mainFolderOffset = m_reader.BaseStream.Position;
        }
        public ResourceEntry ReadNext()
        {
            BinaryReader reader = m_reader;
            // A child header needs 8 bytes, so this reads another block when at least 8 bytes
            // remain before the end of this block; a header that exactly fills them is read.
            if (reader.BaseStream.Position + 8L <= m_mainFolderOffset + m_mainFolderSize)
            {
                ResourceEntry o = new ResourceEntry(reader);
                o.Read();
                return o;
            }
            return null;
        }
        private void CheckBlockBounds()
        {
            Stream s = m_reader.BaseStream;
            // Rejects a size that would overflow the int cast in ReadData or run past the stream
            // end, e.g. offset 100, size 50, stream length 120 throws.
            if (m_mainFolderSize > int.MaxValue || m_mainFolderSize > s.Length - m_mainFolderOffset)
            {
                throw new InvalidDataException(string.Format("block exceeds stream : {0}, stream length {1}.", this, s.Length));
            }
        }
        public byte[] ReadData()
        {
            CheckBlockBounds();
            m_reader.BaseStream.Position = m_mainFolderOffset;
            byte[] e = m_reader.ReadBytes((int)m_mainFolderSize);
            // ReadBytes returns fewer bytes at end of stream instead of throwing, so a short read
            // is caught here.
            if (e.Length != m_mainFolderSize)
            {
                throw new InvalidDataException(string.Format("ugly hacked block size error : expect {0}, real {1}.", this, e.Length));
            }
            return e;
        }
        public string ReadText()
        {
            byte[] e = ReadData();
            if (e == null)
            {
                return null;
            }
            return NAudio.Utils.ByteEncoding.Instance.GetString(e, 0, e.Length);
        }
        public T ReadRecord<T>(RecordCodec<T> templateDecoder)
        {
            m_reader.BaseStream.Position = m_mainFolderOffset;
            // The block must hold exactly one record; a size of 0 only passes with a zero-length
            // codec.
            if (!(templateDecoder.Length == (long)(ulong)m_mainFolderSize))
            {
                throw new InvalidDataException(string.Format("size unmatch : single block size = {0} != coder length = {1}", m_mainFolderSize, templateDecoder.Length));
            }
            return templateDecoder.Read(m_reader);
        }
        public T[] ReadRecords<T>(RecordCodec<T> templateDecoder)
        {
            m_reader.BaseStream.Position = m_mainFolderOffset;
            // The size must be a whole multiple of the record length, e.g. 48 bytes with a 12-byte
            // codec gives 4 records; a zero-length codec throws here.
            if ((long)(ulong)m_mainFolderSize % templateDecoder.Length != 0L)
            {
                throw new InvalidDataException(string.Format("size unmatch : blocks size = {0} % coder length = {1}", m_mainFolderSize, templateDecoder.Length));
            }
            // Runs after the modulo check, so a block larger than the stream fails before any
            // record is read.
            CheckBlockBounds();
            int o = (int)((long)(ulong)m_mainFolderSize / templateDecoder.Length);
            T[] s = new T[o];
            for (int by = 0; by < o; by++)
            {
                s[by] = templateDecoder.Read(m_reader);
            }
            return s;
        }
        public string Name
        {
            get
            {
                return (string)m_mainFolder;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("debugMsg");
                }
                // Tags are always read as four bytes, so names must keep that width.
                if (value.Length != 4)
                {
                    throw new ArgumentException("debugMsg must be 4 characters length");
                }
                m_mainFolder = value;
            }
        }
        public uint GetSize()
        {
            return m_mainFolderSize;
        }
        public long GetOffset()
        {
            return m_mainFolderOffset;
        }
        public override string ToString()
        {
            return string.Format("DEBUG : {0}, SIZE : {1}, OFFSET : {2}", Name, GetSize(), GetOffset());
        }
    }
}

namespace App.Records
{
    internal partial class RecordHeader
    {
        public object Name;
        public uint Flags;
        public uint Version;
        public uint Checksum;
        public uint Timestamp;
        public uint dataLength;
        public byte Kind;
        public sbyte Level;
        public ushort Code;
        public ArchiveTypes.EntryAttributes Attributes;
        public override string ToString()
        {
            return (string)Name;
        }
        public RecordHeader()
        {
            InitializeInstance(this);
        }
    }
}
