namespace ArchiveTypes
{
    /// <summary>How a sample header links to another (sound-font sample link).</summary>
    internal enum EntryAttributes : ushort
    {
        MonoSample = 1,
        RightSample = 2,
        LeftSample = 4,
        LinkedSample = 8,
        RomMonoSample = 0x8001,
        RomRightSample = 0x8002,
        RomLeftSample = 0x8004,
        RomLinkedSample = 0x8008
    }
}
