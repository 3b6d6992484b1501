using System;
using ESBasic;

namespace Telrorix.MCapture
{
    /// <summary>
    /// Represents the capturer.
    /// </summary>
    public interface ICapturer:IDisposable
    {
        /// <summary>
        /// Occurs when [capture error].
        /// </summary>
        event CbGeneric<Exception> CaptureError;
        /// <summary>
        /// Gets a value indicating whether this instance is capturing.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is capturing; otherwise, <c>false</c>.
        /// </value>
        bool IsCapturing { get;}
        /// <summary>
        /// Starts this instance.
        /// </summary>
        void Start();
        /// <summary>
        /// Stops this instance.
        /// </summary>
        void Stop();
       
    }
}
