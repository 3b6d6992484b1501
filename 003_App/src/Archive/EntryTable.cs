using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace Archive
{
    /// <summary>
    /// A cue list: the RIFF "cue " chunk of the positions and the "LIST" "adtl" chunk of their
    /// "labl" labels.
    /// </summary>
    internal class EntryTable
    {
        private readonly List<RecordArchive.Entry> entries = new List<RecordArchive.Entry>();

        public IList<RecordArchive.Entry> Entries => entries;

        public void AddEntry(RecordArchive.Entry entry)
        {
            entries.Add(entry);
        }

        public byte[] Serialize()
        {
            MemoryStream labels = new MemoryStream();
            BinaryWriter labelWriter = new BinaryWriter(labels);
            labelWriter.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("adtl"));
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("cue "));
            // Size of the count plus 24 bytes per cue point, so 3 points give 76.
            writer.Write(4 + 24 * entries.Count);
            writer.Write(entries.Count);
            for (int i = 0; i < entries.Count; i++)
            {
                // Each point is the id, position, "data", chunk start 0, block start 0 and sample
                // offset.
                writer.Write(i);
                writer.Write(entries[i].Position);
                writer.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("data"));
                writer.Write(0);
                writer.Write(0);
                writer.Write(entries[i].Position);
                // The label is ended with a NUL. "Hi" becomes 3 bytes, so its size is 7.
                byte[] label = NAudio.Utils.ByteEncoding.Instance.GetBytes(entries[i].Label + "\0");
                labelWriter.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("labl"));
                labelWriter.Write(4 + label.Length);
                labelWriter.Write(i);
                labelWriter.Write(label);
                // RIFF chunks are word aligned, so an odd label gets one pad byte, which its size
                // does not count.
                if (label.Length % 2 == 1)
                {
                    labelWriter.Write((byte)0);
                }
            }
            writer.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("LIST"));
            // The size covers "adtl" and every labl chunk, including the pad bytes.
            writer.Write((int)labels.Length);
            writer.Write(labels.ToArray());
            return stream.ToArray();
        }

        /// <summary>The cue list of a wave reader's "cue " and "LIST" chunks, or null when it has none.</summary>
        public static EntryTable FromSource(object reader)
        {
            WaveFileReader source = (WaveFileReader)reader;
            Dictionary<int, int> positions = new Dictionary<int, int>();
            Dictionary<int, string> labels = new Dictionary<int, string>();
            List<int> order = new List<int>();
            foreach (RiffChunk chunk in source.ExtraChunks)
            {
                byte[] data = source.GetChunkData(chunk);
                if (chunk.IdentifierAsString == "cue ")
                {
                    // Cue points are 24 bytes each after the 4-byte count. The position is read
                    // from the sample offset at byte 20.
                    for (int i = 0, count = BitConverter.ToInt32(data, 0); i < count; i++)
                    {
                        int id = BitConverter.ToInt32(data, 4 + 24 * i);
                        order.Add(id);
                        positions[id] = BitConverter.ToInt32(data, 4 + 24 * i + 20);
                    }
                }
                else if (chunk.IdentifierAsString == "LIST")
                {
                    // Starts at 4 to skip the list type. Each labl needs its 8-byte header plus
                    // the 4-byte cue id.
                    for (int at = 4; at + 12 <= data.Length;)
                    {
                        int size = BitConverter.ToInt32(data, at + 4);
                        if (NAudio.Utils.ByteEncoding.Instance.GetString(data, at, 4) == "labl")
                        {
                            labels[BitConverter.ToInt32(data, at + 8)] = NAudio.Utils.ByteEncoding.Instance.GetString(data, at + 12, size - 4).TrimEnd('\0');
                        }
                        // Skips the header, the data and the pad byte of an odd size.
                        at += 8 + size + size % 2;
                    }
                }
            }
            if (order.Count == 0)
            {
                return null;
            }
            EntryTable table = new EntryTable();
            foreach (int id in order)
            {
                // Keeps the cue chunk's order. A point without a label gets "".
                table.AddEntry(new RecordArchive.Entry(positions[id], labels.ContainsKey(id) ? labels[id] : ""));
            }
            return table;
        }
    }
}
