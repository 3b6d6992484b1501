namespace App.Errors
{
    /// <summary>A device driver's error code.</summary>
    internal enum ErrorCode
    {
        Ok = 0,
        Success = 0x3f4847a,
        /// <summary>
        /// Failures are negative, running from -1000 to -994.
        /// </summary>
        NotPresent = -1000,
        HardwareMalfunction = -999,
        InvalidParameter = -998,
        InvalidMode = -997,
        SpNotAdvancing = -996,
        NoClock = -995,
        NoMemory = -994
    }
}
