using System.Drawing;
using ESBasic;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the videocapturer.
    /// </summary>
    public interface IVideoCapturer : ICapturer
    {
        /// <summary>
        /// Gets the size of the video.
        /// </summary>
        /// <value>The size of the video.</value>
        Size VideoSize { get; }
        /// <summary>
        /// Gets the video framerate.
        /// </summary>
        /// <value>The framerate.</value>
        int Framerate { get; }
        /// <summary>
        /// Occurs when [image captured].
        /// </summary>
        event CbGeneric<Bitmap> ImageCaptured;
    }
}
