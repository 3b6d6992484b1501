using SampleStorage;
using Telrorix.MFile;

namespace BinaryFrameWriting
{
    /// <summary>
    /// This writer is not public and is only reachable inside this assembly.
    /// </summary>
    internal class BinaryFrameWriter
    {
        int index;
        int length;
        object header;
        object buffer;
        object output;

        /// <summary>
        /// The offset and count select the part of text to write.
        /// </summary>
        public void WriteString(string text, int offset, int count)
        {
        }

        public void WriteBytes(byte[] data)
        {
        }

        public void Finish()
        {
        }
    }
}
