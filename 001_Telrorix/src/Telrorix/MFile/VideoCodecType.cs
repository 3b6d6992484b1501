/*
 * Names the video codecs as an enum; MPEG4 is 0 and H264 is 1.
 */
namespace Telrorix.MFile
{
    public enum VideoCodecType
    {
        MPEG4,
        H264
    }
}
