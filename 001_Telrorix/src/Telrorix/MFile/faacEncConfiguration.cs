using System.Runtime.InteropServices;

namespace Telrorix.MFile
{
    /// <summary>
    /// The AAC encoder's settings, passed by value to and from the encoder library.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct faacEncConfiguration
    {
        /// <summary>0 = MPEG-4, 1 = MPEG-2.</summary>
        public uint mpegVersion;
        /// <summary>2 = AAC LC.</summary>
        public uint aacObjectType;
        /// <summary>Bits per second for each channel.</summary>
        public uint bitRate;
        /// <summary>Cut-off frequency in Hz, 0 = chosen by the encoder.</summary>
        public uint bandWidth;
        /// <summary>0 = raw AAC frames, 1 = ADTS frames.</summary>
        public uint outputFormat;
        /// <summary>1 = 16-bit PCM.</summary>
        public uint inputFormat;
    }
}
