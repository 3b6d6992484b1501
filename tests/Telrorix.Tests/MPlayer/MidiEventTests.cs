using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Sorting;
using Serialization.Elements;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    public class MidiEventTests
    {
        private static BinaryElement Read(byte[] body)
        {
            return BinaryElement.Read(new BinaryReader(new MemoryStream(body)));
        }

        /// <summary>Writes the event at time 0 and drops the delta time and status byte.</summary>
        private static byte[] Write(BinaryElement element)
        {
            MemoryStream stream = new MemoryStream();
            long time = 0;
            element.Serialize(ref time, new BinaryWriter(stream));
            // A delta time of 0 is a single byte, so two bytes cover it and the status byte.
            return stream.ToArray().Skip(2).ToArray();
        }

        [Theory]
        [InlineData(new byte[] { 0x51, 3, 0x07, 0xA1, 0x20 })]
        [InlineData(new byte[] { 0x58, 4, 6, 3, 24, 8 })]
        [InlineData(new byte[] { 0x01, 3, (byte)'a', (byte)'b', (byte)'c' })]
        [InlineData(new byte[] { 0x2F, 0 })]
        public void MetaEventsReadAndWriteBackUnchanged(byte[] body)
        {
            Assert.Equal(body, Write(Read(body)));
        }

        [Fact]
        public void EventsSortByTimeWithEndOfTrackLast()
        {
            BinaryElement end = Read(new byte[] { 0x2F, 0 });
            BinaryElement tempo = Read(new byte[] { 0x51, 3, 0x07, 0xA1, 0x20 });
            BinaryElement text = Read(new byte[] { 0x01, 1, (byte)'x' });
            // End of track shares time 10 with the tempo but must sort after it; the text at 5
            // comes first.
            end.AbsoluteTime = 10;
            tempo.AbsoluteTime = 10;
            text.AbsoluteTime = 5;
            List<Midi.Base.FieldRecord> events = new List<Midi.Base.FieldRecord> { end, tempo, text };
            events.Sort(new KeyComparer());
            Assert.Equal(new Midi.Base.FieldRecord[] { text, tempo, end }, events);
        }
    }
}
