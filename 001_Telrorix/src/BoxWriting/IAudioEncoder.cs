namespace BoxWriting
{
    /// <summary>
    /// An audio encoder of the makers: 16-bit PCM in, encoded frames out.
    /// </summary>
    internal interface IAudioEncoder : System.IDisposable
    {
        byte[] Encode(byte[] inputBuffer);

        /// <summary>
        /// Encodes what is still held and gives the last frames.
        /// </summary>
        byte[] Flush();
    }
}
