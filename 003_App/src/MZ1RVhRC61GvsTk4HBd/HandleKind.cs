using System;

namespace MZ1RVhRC61GvsTk4HBd
{
    /// <summary>Flags of a released render buffer.</summary>
    [Flags]
    internal enum HandleKind
    {
        None = 0,
        DataDiscontinuity = 1,
        Silent = 2,
        TimestampError = 4
    }
}
