namespace Telrorix.MFile
{
    /// <summary>
    /// One-argument callback, the type of the makers' events.
    /// </summary>
    public delegate void CbGeneric<T>(T obj);
}
