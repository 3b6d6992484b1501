using System.Drawing;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the desktopcapturer.
    /// </summary>
    public interface IDesktopCapturer : IVideoCapturer
    {
        /// <summary>
        /// Gets or sets the size of the zoom.
        /// null means not zoom.
        /// </summary>
        /// <value>The size of the zoom.</value>
        Size? ZoomSize { get; set; }
    }
}
