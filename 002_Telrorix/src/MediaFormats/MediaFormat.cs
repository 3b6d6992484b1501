/*
 * Holds a video format as a resolution, a bits-per-pixel count and a media subtype GUID, each
 * freely settable. The shorter constructors chain to the full one and fill missing parts with
 * Size.Empty, 0 and Guid.Empty.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ESBasic;
using ESBasic.ObjectManagement.Cache;
using ESBasic.Helpers;
using Telrorix.MCapture.Engine.DShow.Core;

namespace MediaFormats
{
    [Serializable]
    internal class MediaFormat
    {
        private Size size;
        private int bitCount;
        private Guid subType;

        public MediaFormat()
            : this(Size.Empty, 0, Guid.Empty)
        { 
        }

        public MediaFormat(Size resolution, int bits)
            : this(resolution, bits, Guid.Empty)
        { }

        public MediaFormat(Size resolution, int bits, Guid mediaSubType)
        {
            this.size = resolution;
            this.bitCount = bits;
            this.subType = mediaSubType;
        }

        public Size Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        public int BitCount
        {
            get { return this.bitCount; }
            set { this.bitCount = value; }
        }

        public Guid SubType
        {
            get { return this.subType; }
            set { this.subType = value; }
        }

        /// <summary>
        /// Joins the parts with no separators; 640x480 at 24 bits gives {Width=640, Height=480}24
        /// followed by the subtype GUID's text.
        /// </summary>
        public override string ToString()
        {
            return this.size.ToString() + this.bitCount + this.subType.ToString();
        }    
    }
}
