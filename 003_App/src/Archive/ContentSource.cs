using NAudio.Wave;

namespace Archive
{
    /// <summary>A wave file reader: NAudio's WaveFileReader.</summary>
    internal class ContentSource : WaveFileReader
    {
        public ContentSource(string path) : base(path)
        {
        }
    }
}
