using System;
using System.IO;
using System.Linq;
using System.Text;
using App.Serialization.Formatters;
using Pages.Codec;
using ResourceArchive;
using Serialization;
using Trees.Codec;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    // ArchiveRecord and EntryPayload stay short: the tags and section names they compare with are
    // hidden strings. ResourceEntry and the record codecs they hand on to run here.
    public class ArchiveReaderTests
    {
        private static byte[] Block(string tag, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            // A 4-character tag, the body length as a 32-bit int in machine byte order, then the
            // body.
            return Encoding.ASCII.GetBytes(tag).Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
        }

        private static byte[] Name(string name, int size)
        {
            // Fixed-size field, zero-padded after the name.
            byte[] field = new byte[size];
            Encoding.ASCII.GetBytes(name).CopyTo(field, 0);
            return field;
        }

        [Fact]
        public void SoundFontBlocksReadIntoTheirRecords()
        {
            // LIST holds three blocks; ReadNext returns them in order and null after the last.
            byte[] file = Block("LIST",
                Block("phdr", Name("Piano", 20), BitConverter.GetBytes((ushort)0), Name("EOP", 20), BitConverter.GetBytes((ushort)3)),
                Block("pmod", BitConverter.GetBytes(0x0102030405060708L), new byte[] { 0xFE, 0xFF }),
                Block("shdr", Name("Sine", 20), new byte[26]));
            BinaryReader reader = new BinaryReader(new MemoryStream(file));
            ResourceEntry list = ResourceEntry.ReadFrom(reader);
            Assert.Equal("LIST", list.Name);

            ResourceEntry pages = list.ReadNext();
            PageRecordSerializer pageCodec = new PageRecordSerializer();
            pages.ReadRecords(pageCodec);
            Assert.Equal(new[] { "Piano", "EOP" }, pageCodec.Records.Select(r => r.Name));
            Assert.Equal(2, pageCodec.Records[0].index);

            ResourceEntry modulators = list.ReadNext();
            Trees.Model.TreeNode node = Assert.Single(modulators.ReadRecords(new TreeNodeSerializer()));
            // The long's bytes in little-endian order plus FE FF read as five ushorts: 0x0708 =
            // 1800, 0x0506 = 1286, 0x0304 = 772, 0x0102 = 258, 0xFFFE = 65534.
            Assert.Equal("1800 1286 772 258 65534", string.Join(" ", node.Owner.Raw, (ushort)node.Kind, node.Level, node.Target.Raw, (ushort)node.Payload));

            ResourceEntry samples = list.ReadNext();
            // The name comes back with its zero padding, hence TrimEnd.
            Assert.Equal("Sine", Assert.Single(samples.ReadRecords(new RecordFormatter())).Name.ToString().TrimEnd('\0'));
            Assert.Null(list.ReadNext());
            // An entry can be read again, but with another block's codec it throws
            // InvalidDataException.
            Assert.Throws<InvalidDataException>(() => modulators.ReadRecords(new PageRecordSerializer()));
        }

        [Fact]
        public void TheMapFileReadsItsRecordsAndOptionalSections()
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(file);
            foreach (string block in new[] { "map", "info" })
            {
                // Each section name is a 32-bit length followed by its ASCII bytes.
                writer.Write(block.Length);
                writer.Write(Encoding.ASCII.GetBytes(block));
            }
            writer.Write(1);
            writer.Write(new byte[4]);
            writer.Write(7);
            writer.Write(new byte[24]);
            writer.Write(0.25f);
            foreach (int count in new[] { 3, 4, 1, 0 })
            {
                writer.Write(count);
            }
            // UTF-16LE "test", zero-padded to 64 bytes.
            writer.Write(Name("t\0e\0s\0t\0", 64));
            writer.Write(0);
            writer.Write(new byte[68 + 98]);
            writer.Write(0);
            writer.Write(1);
            writer.Write(new byte[20]);
            string path = TestFiles.NewPath(".map");
            File.WriteAllBytes(path, file.ToArray());

            Reporting.ProgressReport record = Assert.Single(new DataArchive(path).Records);
            Assert.Equal("7 0.25 3 4 1 0 test", string.Join(" ", record.Index, record.Percent, record.Passed, record.Total, record.Failed, record.Skipped, record.Name));
        }
    }
}
