/*
 * Names the audio codecs as an enum; members take implicit values counting up from zero.
 */
namespace Telrorix.MFile
{
    public enum AudioCodecType
    {
        MP3,
        AAC,
        PcmWav
    }
}
