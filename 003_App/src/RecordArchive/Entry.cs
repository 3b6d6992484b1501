namespace RecordArchive
{
    /// <summary>A cue point: its sample position and label.</summary>
    internal class Entry
    {
        public readonly int Position;
        public readonly string Label;

        public Entry(int position, string label)
        {
            Position = position;
            Label = label;
        }
    }
}
