namespace XZ0ovn7c5JXDQNtkV8
{
    /// <summary>
    /// Obfuscator plumbing and the hidden-string lookup. The string table is not part of this
    /// source: GetString returns a placeholder that names only the id, the same for every id, and
    /// nothing here decodes or stands in for the real text.
    /// </summary>
    internal static class Bootstrapper
    {
        internal static void Initialize() { }

        internal static string GetString(int id) => "<hidden string " + id + ">";
    }
}
