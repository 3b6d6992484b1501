namespace Conversion
{
    internal static class NumberConverter
    {
        /// <summary>A four-character chunk id as the Int32 its bytes make.</summary>
        internal static int Ab2c6Rv6XC(object chunkId)
        {
            return NAudio.Utils.ChunkIdentifier.ChunkIdentifierToInt32((string)chunkId);
        }
    }
}
