namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the Soundcardmode4mix.
    /// </summary>
    public enum SoundcardMode4Mix
    {
        /// <summary>
        /// Represents the Doublechannel.
        /// </summary>
        DoubleChannel, 
        /// <summary>
        /// Represents the Leftchannel.
        /// </summary>
        LeftChannel,
        /// <summary>
        /// Represents the Rightchannel.
        /// </summary>
        RightChannel, 
    }

    /// <summary>
    /// Represents the wave sample rate.
    /// </summary>
    public enum WaveSampleRate
    {
        /// <summary>
        /// Represents the 8k.
        /// </summary>
        S8k=8000,
        /// <summary>
        /// Represents the 16k.
        /// </summary>
        S16k=16000,
        /// <summary>
        /// Represents the 32k.
        /// </summary>
        S32k=32000,

    }



  
}
