using NAudio.Wave;

namespace RecordArchive
{
    /// <summary>A wave file writer whose header is written again on close: NAudio's WaveFileWriter.</summary>
    internal class ArchiveWriterBase : WaveFileWriter
    {
        public ArchiveWriterBase(string path, WaveFormat format) : base(path, format)
        {
        }
    }
}
