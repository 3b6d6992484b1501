namespace Errors
{
    /// <summary>A multimedia result code, 0 on success.</summary>
    internal enum ErrorCode
    {
        NoError = 0,
        UnspecifiedError = 1,
        BadDeviceId = 2,
        NotEnabled = 3,
        AlreadyAllocated = 4,
        InvalidHandle = 5,
        NoDriver = 6,
        MemoryAllocationError = 7,
        NotSupported = 8,
        /// <summary>
        /// Values 9 and 10 have no name here.
        /// </summary>
        InvalidParameter = 11
    }
}
