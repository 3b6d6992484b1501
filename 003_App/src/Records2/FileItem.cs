using NAudio.Wave;

namespace Records2
{
    /// <summary>One chunk of a RIFF file: its id, size and where its data starts.</summary>
    internal class FileItem : RiffChunk
    {
        public FileItem(int tag, int size, long position) : base(tag, size, position)
        {
        }
    }
}
