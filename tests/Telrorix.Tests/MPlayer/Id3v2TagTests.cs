using System.IO;
using System.Linq;
using Tagging.Id3v2;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    // FromFields stays short: the tag marker it writes and the frame id it checks are hidden strings.
    public class Id3v2TagTests
    {
        [Fact]
        public void ATagIsFoundAtThePositionAndNoneWhereThereIsNot()
        {
            // Ten header bytes with the size 1*128+4 in base 128, then 132 bytes of frames.
            byte[] tag = new byte[] { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 1, 4 }.Concat(Enumerable.Range(1, 132).Select(i => (byte)i)).ToArray();
            MemoryStream stream = new MemoryStream(new byte[] { 9, 9 }.Concat(tag).Concat(new byte[] { 0xFF, 0xFB }).ToArray());
            stream.Position = 2;
            Assert.Equal(tag, Id3v2Tag.FromStream(stream).Data());
            Assert.Equal(2 + tag.Length, stream.Position);

            Assert.Null(Id3v2Tag.FromStream(stream));
            Assert.Equal(2 + tag.Length, stream.Position);
        }
    }
}
