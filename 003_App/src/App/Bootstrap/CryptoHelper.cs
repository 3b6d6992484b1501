namespace Archive.Lookup
{
    /// <summary>
    /// The hidden-string lookup. The string table is not part of this source: DecryptString
    /// returns a placeholder that names only the id, the same for every id, and nothing here
    /// decodes or stands in for the real text.
    /// </summary>
    internal static class CryptoHelper
    {
        internal static string DecryptString(int id) => "<hidden string " + id + ">";
    }
}
