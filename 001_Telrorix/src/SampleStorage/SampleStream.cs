/*
 * Holds a sample container whose getters and setters pair by name for text tags, sample data and
 * numeric layout values. As shown, each getter returns a fixed null or zero, and each setter,
 * constructor and Open call leaves the instance as it was. A value passed to a setter is therefore
 * never returned by the matching getter, so callers cannot count on a Set and Get round trip.
 */
using Telrorix.MFile;
using BinaryFrameWriting;

namespace SampleStorage
{
    internal class SampleStream
    {
        object title;
        object author;
        object comment;
        object duration;
        object label;
        object key;
        object index;
        object channel;
        object flags;
        object offset;
        object length;
        object width;
        object height;
        object depth;
        object note;
        object size;

        public string GetTitle()
        {
            return null;
        }
        public string GetAuthor()
        {
            return null;
        }
        public void SetComment(string value)
        {
        }
        public void SetLabel(string value)
        {
        }
        public void SetKey(string value)
        {
        }
        /// <summary>
        /// Returns null rather than an empty array, so a caller must check for null before it reads
        /// the length or loops.
        /// </summary>
        public short[] GetSamples()
        {
            return null;
        }
        public void SetSamples(short[] value)
        {
        }
        public string GetComment()
        {
            return null;
        }
        /// <summary>
        /// Returns 0 whatever SetDuration last received, so a duration-based loop or division here
        /// sees zero.
        /// </summary>
        public uint GetDuration()
        {
            return 0;
        }
        public void SetDuration(uint value)
        {
        }

        public string GetLabel()
        {
            return null;
        }
        public string GetKey()
        {
            return null;
        }
        public int GetIndex()
        {
            return 0;
        }
        public void SetIndex(int value)
        {
        }
        public short GetChannel()
        {
            return 0;
        }
        public void SetChannel(short value)
        {
        }
        public ushort GetFlags()
        {
            return 0;
        }
        public void SetFlags(ushort value)
        {
        }
        public uint GetOffset()
        {
            return 0;
        }
        public void SetOffset(uint value)
        {
        }
        public uint GetLength()
        {
            return 0;
        }
        public void SetLength(uint value)
        {
        }
        public ushort GetWidth()
        {
            return 0;
        }
        public void SetWidth(ushort value)
        {
        }
        public ushort GetHeight()
        {
            return 0;
        }
        public void SetHeight(ushort value)
        {
        }
        public ushort GetDepth()
        {
            return 0;
        }
        public void SetDepth(ushort value)
        {
        }
        public string GetNote()
        {
            return null;
        }
        public void SetNote(string value)
        {
        }
        public uint GetSize()
        {
            return 0;
        }
        public void SetSize(uint value)
        {
        }
        public SampleStream()
        {
        }
        /// <summary>
        /// Keeps no reference to the path; the instance is the same as one made with the empty
        /// constructor.
        /// </summary>
        public SampleStream(string path)
        {
        }

        /// <summary>
        /// Returns null for every start and count, including a count of zero, so callers must
        /// handle null.
        /// </summary>
        public short[] ReadSamples(uint start, uint count)
        {
            return null;
        }
        public void Open(string path)
        {
        }
    }
}
