/*
 * Holds a Win32 BITMAPINFOHEADER's fields in order: dimensions, planes, bit depth, compression,
 * image size, resolution, palette counts.
 */
namespace Capture.Native
{
    internal struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int SizeImage;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }
}
