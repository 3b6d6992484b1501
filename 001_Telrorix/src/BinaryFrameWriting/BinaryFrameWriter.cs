using System.Collections.Generic;
using System.IO;
using System.Text;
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
        List<int> header;
        byte[] buffer;
        Stream output;

        /// <summary>
        /// Creates the file at path; every write goes to it in order.
        /// </summary>
        public BinaryFrameWriter(string path)
        {
            output = new FileStream(path, FileMode.Create, FileAccess.Write);
            header = new List<int>();
            buffer = new byte[4];
        }

        /// <summary>
        /// The offset and count select the part of text to write.
        /// </summary>
        public void WriteString(string text, int offset, int count)
        {
            WriteBytes(Encoding.ASCII.GetBytes(text.Substring(offset, count)));
        }

        public void WriteBytes(byte[] data)
        {
            output.Write(data, 0, data.Length);
            length += data.Length;
        }

        /// <summary>
        /// Leaves a 32-bit little-endian size open here; Finish sets it to the count of bytes
        /// written after it, as RIFF chunk sizes are.
        /// </summary>
        public void WriteSizeField()
        {
            header.Add(length);
            WriteBytes(new byte[4]);
        }

        /// <summary>
        /// Patches the open sizes and closes the file. Later calls do nothing.
        /// </summary>
        public void Finish()
        {
            Stream stream = output;
            if (stream == null)
            {
                return;
            }
            foreach (int position in header)
            {
                index = length - position - 4;
                buffer[0] = (byte)index;
                buffer[1] = (byte)(index >> 8);
                buffer[2] = (byte)(index >> 16);
                buffer[3] = (byte)(index >> 24);
                stream.Position = position;
                stream.Write(buffer, 0, 4);
            }
            stream.Dispose();
            output = null;
        }
    }
}
