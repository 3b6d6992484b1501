using System;

namespace AudioChannelModel
{
    /// <summary>
    /// Holds the settings of an audio channel
    /// </summary>
    internal partial class AudioChannelInfo
    {
        #region Variables
        readonly Guid id;
        readonly bool isBack;
        readonly float gain;
        readonly int channelCount;
        readonly object channelVolume;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the Id
        /// </summary>
        public Guid Id { get => id; }

        /// <summary>
        /// Gets the flag passed to the constructor
        /// </summary>
        public bool IsBack { get => isBack; }

        /// <summary>
        /// Gets the gain
        /// </summary>
        public float Gain { get => gain; }

        /// <summary>
        /// Gets the number of volume levels
        /// </summary>
        public int ChannelCount { get => channelCount; }

        /// <summary>
        /// Gets the volume levels
        /// </summary>
        public float[] ChannelVolume { get => (float[])channelVolume; }
        #endregion

        #region Constructor
        public AudioChannelInfo(Guid guid, bool back, float level, float[] volume)
        {
            ReportFailure();
            InitializeInstance(this);

            // volume must not be null. Reading its Length throws before any field is set.
            channelCount = volume.Length;
            gain = level;
            // The array is stored, not copied, so changes the caller makes to it show through
            // ChannelVolume. ChannelCount still matches, because an array's length cannot change.
            channelVolume = volume;
            id = guid;
            isBack = back;
        }

        static AudioChannelInfo()
        {
            InitializeModule();
        }
        #endregion

        #region Helpers
        internal static void ReportFailure()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static void InitializeModule()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
        #endregion
    }
}
