/*
 * Parses a RIFF-style stream of tagged chunks, each an int tag followed by a uint size, and
 * records where the main data starts plus the format block it needs. ParseRecords resets all
 * state, checks the leading marker and type identifier, and reads an optional extended header that
 * supplies 64-bit lengths. It then walks the chunks, keeping the format block and the start
 * chunk's offset and listing every other chunk. The accessors return meaningful values only after
 * ParseRecords has completed without throwing.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using ESBasic;
using NAudio.Wave;

namespace BinaryRecords
{
    internal class RecordReader
    {
        private object extraData;

        private long startOffset;

        private long baseOffset;

        private List<RiffChunk> entries;

        private readonly bool reportOverrun = false;

        private bool hasExtendedHeader;

        private readonly bool collectEntries = true;

        private long dataLength;

        public RecordReader()
        {
            InitializeRuntime();
        }

        /// <summary>
        /// The result is null until a parse has read the format chunk.
        /// </summary>
        public WaveFormat ExtraData()
        {
            return (WaveFormat)extraData;
        }

        public long StartOffset()
        {
            return this.startOffset;
        }

        public long BaseOffset()
        {
            return this.baseOffset;
        }

        /// <summary>
        /// The result is null until ParseRecords first runs; after that it lists each chunk other
        /// than the start and format chunks, in stream order.
        /// </summary>
        public List<RiffChunk> Entries()
        {
            return entries;
        }

        /// <summary>
        /// The state is reset first so that a reader reused on a second stream keeps nothing from
        /// the first.
        /// </summary>
        public void ParseRecords(Stream BS)
        {
            startOffset = -1;
            extraData = null;
            entries = new List<RiffChunk>();
            baseOffset = 0;
            hasExtendedHeader = false;

            BinaryReader reader = new BinaryReader(BS);

            ReadHeaderMarker(reader);
            // This 32-bit length is replaced by the 64-bit value when ReadExtendedHeader runs.
            dataLength = ReadUInt32Value(reader);

            if (ReadInt32Value(reader) != ToInt(Archive.Lookup.CryptoHelper.DecryptString(21138)))
                throw new FormatException(Archive.Lookup.CryptoHelper.DecryptString(21150));

            if (hasExtendedHeader)
                ReadExtendedHeader(reader);

            int startTag = ToInt(Archive.Lookup.CryptoHelper.DecryptString(21218));
            int extraTag = ToInt(Archive.Lookup.CryptoHelper.DecryptString(21230));
            // The walk stops at the declared length or the real stream length, whichever is
            // smaller. For example, a dataLength of 1000 on a 500-byte stream gives an end of 500,
            // so chunks are read while the position is at most 492, leaving room for an 8-byte tag
            // and size.
            long end = MinLong(dataLength + 8, GetStreamLength(BS));

            while (GetPosition(BS) <= end - 8)
            {
                int tag = ReadInt32Value(reader);
                uint size = ReadUInt32Value(reader);

                if (tag == startTag)
                {
                    // This is the offset of the payload, just past the 8-byte header. An oversized
                    // start chunk moves the position past end, which ends the loop.
                    startOffset = GetPosition(BS);
                    // When the extended header is present, baseOffset already holds the 64-bit
                    // value, so the 32-bit size must not overwrite it.
                    if (!hasExtendedHeader)
                        baseOffset = size;
                    SetPosition(BS, GetPosition(BS) + size);
                }
                else if (tag == extraTag)
                {
                    if (size > int.MaxValue)
                        throw new InvalidDataException((string)FormatText(Archive.Lookup.CryptoHelper.DecryptString(21242), int.MaxValue));

                    if (size > GetStreamLength(BS) - GetPosition(BS))
                        throw new InvalidDataException("Embedded data block extends beyond the end of the stream.");

                    // The position is not moved here; it advances only by what ReadBlock consumes
                    // from the reader.
                    extraData = ReadBlock(reader, (int)size);
                }
                else if (size > GetStreamLength(BS) - GetPosition(BS))
                {
                    // Because reportOverrun is false, this branch simply stops the walk without
                    // throwing, keeping the chunks read so far.
                    if (reportOverrun)
                        DebugAssert(false, FormatText(Archive.Lookup.CryptoHelper.DecryptString(21338), size, GetPosition(BS), GetStreamLength(BS)));
                    break;
                }
                else
                {
                    if (collectEntries)
                    {
                        if (size > int.MaxValue)
                            throw new InvalidDataException((string)FormatText(Archive.Lookup.CryptoHelper.DecryptString(21436), int.MaxValue));

                        // The entry stores the tag, the size and the payload position before the
                        // skip below.
                        entries.Add((RiffChunk)CreateEntry(BS, tag, (int)size));
                    }
                    SetPosition(BS, GetPosition(BS) + size);
                }
            }

            // Both the format block and the start chunk are required, so the parse fails even
            // after a clean walk if either is absent.
            if (extraData == null)
                throw new FormatException(Archive.Lookup.CryptoHelper.DecryptString(21538));

            if (startOffset == -1)
                throw new FormatException(Archive.Lookup.CryptoHelper.DecryptString(21616));
        }

        private void ReadExtendedHeader(BinaryReader read)
        {
            // The three int64 fields take 24 bytes, so any declared size above 24 is trailing
            // data. For example, a size of 28 skips 4 bytes. The range check also requires 4
            // further bytes to remain in the stream.
            int expected = ToInt(Archive.Lookup.CryptoHelper.DecryptString(21696));

            if (ReadInt32Value(read) != expected)
                throw new FormatException(Archive.Lookup.CryptoHelper.DecryptString(21708));

            int size = ReadInt32Value(read);
            if (size < 24 || size - 24 > GetStreamLength(read.BaseStream) - GetPosition(read.BaseStream) - 4)
                throw new FormatException("Extended header size is out of range.");

            dataLength = ReadInt64Value(read);
            baseOffset = ReadInt64Value(read);
            ReadInt64Value(read);
            ReadBytes(read, size - 24);
        }

        private static RiffChunk NewChunk(object stream, int tag, int size)
        {
            return new RiffChunk(tag, size, GetPosition(stream));
        }

        /// <summary>
        /// A match on the first identifier switches on the extended header; otherwise the marker
        /// must equal the second identifier.
        /// </summary>
        private void ReadHeaderMarker(BinaryReader reader)
        {
            int ic = ReadInt32Value(reader);

            if (ic == ToInt(Archive.Lookup.CryptoHelper.DecryptString(21798)))
            {
                hasExtendedHeader = true;
                return;
            }

            if (ic != ToInt(Archive.Lookup.CryptoHelper.DecryptString(20628)))
                throw new FormatException(Archive.Lookup.CryptoHelper.DecryptString(21810));
        }

        static RecordReader() => InitializeHelpers();

        #region
        internal static void InitializeRuntime() { App.Bootstrap.Bootstrapper.NoOp(); }
        internal static uint ReadUInt32Value(object e) { return ((System.IO.BinaryReader)e).ReadUInt32(); }
        internal static int ReadInt32Value(object e) { return ((System.IO.BinaryReader)e).ReadInt32(); }
        /// <summary>
        /// This turns a four-character identifier into the int that ReadInt32 returns for the same
        /// bytes, so tags can be compared directly.
        /// </summary>
        internal static int ToInt(object e) { return NAudio.Utils.ChunkIdentifier.ChunkIdentifierToInt32((string)e); }
        internal static long GetStreamLength(object e) { return ((System.IO.Stream)e).Length; }
        internal static long MinLong(long e, long o) { return System.Math.Min(e, o); }
        internal static long GetPosition(object e) { return ((System.IO.Stream)e).Position; }
        internal static void SetPosition(object e, long o) { ((System.IO.Stream)e).Position = o; }
        internal static object FormatText(object e, object o) { return string.Format((string)e, o); }
        internal static object ReadBlock(object e, int o) { return WaveFormat.FromFormatChunk((System.IO.BinaryReader)e, o); }
        internal static object FormatText(object e, object o, object s, object @as) { return string.Format((string)e, o, s, @as); }
        /// <summary>
        /// Debug.Assert is compiled conditionally on DEBUG, which the define at the top of the file
        /// provides.
        /// </summary>
        internal static void DebugAssert(bool e, object o) { System.Diagnostics.Debug.Assert(e, (string)o); }
        internal static object CreateEntry(object e, int o, int s) { return NewChunk(e, o, s); }
        internal static long ReadInt64Value(object e) { return ((System.IO.BinaryReader)e).ReadInt64(); }
        internal static object ReadBytes(object e, int o) { return ((System.IO.BinaryReader)e).ReadBytes(o); }
        internal static void InitializeHelpers() { App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized(); }

        #endregion
    }
}
