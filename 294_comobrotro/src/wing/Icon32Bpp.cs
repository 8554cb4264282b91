using System;
using System.Linq;
using com.obrotro.wing.util;

namespace com.obrotro.wing
{
    /// <summary>
    /// An implementation of com.obrotro.wing.Icon containing 32 bits per pixel PNG encoded in a byte array.
    /// </summary>
    public sealed class Icon32Bpp : Icon
    {
        /// <summary>
        /// Returns a value indicating whether the given raw data correspond to a non-palettized icon for which the VIA can
        /// produce PNG data. This method is implemented separated from the constructor to enable using the VIA from plain Java.
        /// </summary>
        /// <param name="format">The format of the raw icon data</param>
        /// <param name="size">The height of the icon</param>
        /// <param name="bpp">Bits per pixel in the icon data. Must be 32.</param>
        /// <returns>True iff the parameters specify a supported image type for Icon32Bpp.</returns>
        public static bool isSupportedIconData(string format, int size, int bpp)
        {
            // Only raw 32-bit data at 16, 32 or 48 pixels qualifies. The constructor does not call
            // this check, so callers must.
            return RAW_FORMAT == format && bpp == 32 && new int[] { 16, 32, 48 }.Contains(size);
        }

        private static readonly string RAW_FORMAT = "raw";

        private byte[] png;
        private byte[] smallPng;
        private int hashCode;
        private bool computedHashCode;

        private readonly PngImage pngImage;


        public Icon32Bpp(byte[] pnData, int size)
        {
            RawBytes = pnData;
            Size = size;

            // The PngImage is built eagerly, but the PNG bytes are produced on first access and
            // then cached.
            this.pngImage = new PngImage(pnData, size, size);
        }

        public int Size { get; private set; }

        public int ColorDepth
        {
            get { return 32; }
        }

        public byte[] Image
        {
            get
            {
                return png ?? (png = pngImage.getBytes());
            }
        }

        public string ImageMimeType
        {
            get { return "image/png"; }
        }

        public byte[] SmallImage
        {
            get
            {
                // The small image is always 16x16 whatever Size is, and it is cached after first
                // use.
                return smallPng ?? (smallPng = pngImage.getBytes(16, 16));
            }
        }

        public byte[] RawBytes
        {
            get; private set;
        }

        public override bool Equals(object o)
        {
            var that = o as Icon32Bpp;

            // Equality uses only the raw bytes and ignores Size, matching GetHashCode.
            if (that == null)
                return false;
            else
                return CtxArrays.AreEqual(this.RawBytes, that.RawBytes);
        }

        public override int GetHashCode()
        {
            // Each byte is XORed in, then the hash rotates left one bit. For bytes {1, 2}: 1
            // rotates to 2, then 2^2 = 0, so the hash is 0. It is computed once and cached, so
            // RawBytes must not change afterwards.
            if (!computedHashCode)
            {
                int hashCode = 0;
                foreach (var b in this.RawBytes)
                {
                    hashCode ^= b;
                    //rotate left
                    hashCode = (hashCode << 1) | ((hashCode >> 31) & 1);
                }

                this.hashCode = hashCode;
                computedHashCode = true;
            }
            return hashCode;
        }
    }
}
