namespace AudioFormats
{
    /// <summary>The sample format of a device buffer.</summary>
    internal enum SampleEncoding
    {
        Int16,
        Int24,
        Int32,
        Float
    }
}
