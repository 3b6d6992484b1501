namespace Telrorix.MFile
{
    /// <summary>
    /// The settings of a video file after CreatePreInitialize has checked and normalised them.
    /// </summary>
    internal class VideoFileMakerInfo
    {
        public string FilePath;
        public int VideoWidth;
        public int VideoHeight;
        public int VideoFrameRate;
        public VideoQuality VideoQuality;
        public int AudioSampleRate;
        public int AudioChannelCount;
        public bool AutoSyncToAudio;
    }
}
