using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using X264Interop;

namespace VideoEncoding
{
    /// <summary>
    /// H.264 encoder over libx264: each Bitmap is converted to I420 and encoded into one access
    /// unit of Annex-B NAL units. No B-frames, so frames come out in the order they went in.
    /// </summary>
    internal class H264Encoder : IDisposable
    {
        private nint param;
        private nint encoder;
        private nint pictureIn;
        private nint pictureOut;
        private readonly int width;
        private readonly int height;
        private long frameIndex;

        /// <summary>
        /// The quantiser is the VideoQuality value: lower values give better pictures.
        /// </summary>
        public H264Encoder(int width, int height, int frameRate, int quantiser)
        {
            this.width = width;
            this.height = height;
            // Zeroed, so any field the preset leaves alone starts at zero.
            param = AllocZeroed(X264Native.ParamSize);
            X264Native.x264_param_default_preset(param, "veryfast", "zerolatency");
            Marshal.WriteInt32(param, X264Native.ParamWidth, width);
            Marshal.WriteInt32(param, X264Native.ParamHeight, height);
            Set("fps", frameRate);
            Set("qp", quantiser);
            // Gives a key frame at least every two seconds, for example every 50 frames at 25 fps.
            Set("keyint", frameRate * 2);
            // The SPS and PPS come only from Headers, so the caller writes them once.
            Set("repeat-headers", 0);
            // NAL units carry start codes, so Collect can join them as they are.
            Set("annexb", 1);
            Set("log", 0);
            encoder = X264Native.x264_encoder_open(param);
            if (encoder == 0)
            {
                Dispose();
                throw new InvalidOperationException("The H.264 encoder cannot open " + width + "x" + height + ".");
            }
            pictureIn = AllocZeroed(X264Native.PictureSize);
            X264Native.x264_picture_alloc(pictureIn, X264Native.CspI420, width, height);
            pictureOut = AllocZeroed(X264Native.PictureSize);
        }

        private void Set(string name, int value)
        {
            // Values are passed as strings, and any name or value libx264 refuses throws.
            if (X264Native.x264_param_parse(param, name, value.ToString()) != 0)
            {
                throw new ArgumentException("The H.264 encoder refuses " + name + " = " + value + ".");
            }
        }

        private static nint AllocZeroed(int size)
        {
            nint block = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, block, size);
            return block;
        }

        /// <summary>
        /// The SPS and PPS, as Annex-B NAL units.
        /// </summary>
        public byte[] Headers()
        {
            nint nals;
            int count;
            X264Native.x264_encoder_headers(encoder, out nals, out count);
            return Collect(nals, count);
        }

        /// <summary>
        /// The access unit of the frame, or an empty array when the encoder holds it back.
        /// </summary>
        public unsafe byte[] Encode(Bitmap frame)
        {
            // A frame of another size is scaled into a temporary bitmap, which is disposed below.
            Bitmap source = frame.Width == width && frame.Height == height ? frame : new Bitmap(frame, width, height);
            try
            {
                // Format32bppArgb lies in memory as B, G, R, A, which gives the byte order read
                // below.
                BitmapData data = source.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    // Plane pointers are read 8 bytes apart, and strides 4 bytes apart.
                    byte* y = (byte*)Marshal.ReadIntPtr(pictureIn, X264Native.PicturePlane);
                    byte* u = (byte*)Marshal.ReadIntPtr(pictureIn, X264Native.PicturePlane + 8);
                    byte* v = (byte*)Marshal.ReadIntPtr(pictureIn, X264Native.PicturePlane + 16);
                    int yStride = Marshal.ReadInt32(pictureIn, X264Native.PictureStride);
                    int uStride = Marshal.ReadInt32(pictureIn, X264Native.PictureStride + 4);
                    int vStride = Marshal.ReadInt32(pictureIn, X264Native.PictureStride + 8);
                    for (int row = 0; row < height; row++)
                    {
                        byte* pixel = (byte*)data.Scan0 + row * data.Stride;
                        for (int col = 0; col < width; col++, pixel += 4)
                        {
                            int b = pixel[0], g = pixel[1], r = pixel[2];
                            // BT.601 limited range. For white, (220 * 255 + 128) >> 8 = 219, plus
                            // 16 gives 235. Black gives 16.
                            y[row * yStride + col] = (byte)(((66 * r + 129 * g + 25 * b + 128) >> 8) + 16);
                            // Chroma is taken from the top-left pixel of each 2x2 block, one U and
                            // one V per four Y.
                            if ((row & 1) == 0 && (col & 1) == 0)
                            {
                                u[row / 2 * uStride + col / 2] = (byte)(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
                                v[row / 2 * vStride + col / 2] = (byte)(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
                            }
                        }
                    }
                }
                finally
                {
                    source.UnlockBits(data);
                }
            }
            finally
            {
                if (source != frame)
                {
                    source.Dispose();
                }
            }
            // pts counts frames 0, 1, 2 and so on, in the order they were given.
            Marshal.WriteInt64(pictureIn, X264Native.PicturePts, frameIndex++);
            return EncodePicture(pictureIn);
        }

        /// <summary>
        /// The next frame the encoder still holds, or null when it holds none.
        /// </summary>
        public byte[] Flush()
        {
            // A null picture asks the encoder to release one delayed frame.
            return X264Native.x264_encoder_delayed_frames(encoder) > 0 ? EncodePicture(0) : null;
        }

        private byte[] EncodePicture(nint picture)
        {
            nint nals;
            int count;
            if (X264Native.x264_encoder_encode(encoder, out nals, out count, picture, pictureOut) < 0)
            {
                throw new InvalidOperationException("The H.264 encoder failed on frame " + frameIndex + ".");
            }
            return Collect(nals, count);
        }

        private static byte[] Collect(nint nals, int count)
        {
            int size = Marshal.SizeOf(typeof(X264Native.x264_nal_t));
            System.IO.MemoryStream unit = new System.IO.MemoryStream();
            for (int i = 0; i < count; i++)
            {
                // The payloads already carry their start codes, so they are appended back to back.
                X264Native.x264_nal_t nal = (X264Native.x264_nal_t)Marshal.PtrToStructure(nals + i * size, typeof(X264Native.x264_nal_t));
                byte[] payload = new byte[nal.i_payload];
                Marshal.Copy(nal.p_payload, payload, 0, payload.Length);
                unit.Write(payload, 0, payload.Length);
            }
            return unit.ToArray();
        }

        public void Dispose()
        {
            if (encoder != 0)
            {
                X264Native.x264_encoder_close(encoder);
                encoder = 0;
            }
            if (pictureIn != 0)
            {
                // picture_clean frees the planes that picture_alloc made, before the block itself
                // is freed.
                X264Native.x264_picture_clean(pictureIn);
                Marshal.FreeHGlobal(pictureIn);
                pictureIn = 0;
            }
            foreach (nint block in new[] { pictureOut, param })
            {
                if (block != 0)
                {
                    Marshal.FreeHGlobal(block);
                }
            }
            // Zeroed handles make a second Dispose do nothing.
            pictureOut = param = 0;
        }
    }
}
