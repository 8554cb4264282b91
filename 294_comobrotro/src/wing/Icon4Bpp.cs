using System.Linq;
using com.obrotro.wing.util;

namespace com.obrotro.wing
{
    /// <summary>
    /// An implementation of com.obrotro.wing.Icon containing 4 bits per pixel icon data in an internal format
    /// (see com.obrotro.wing.util.PNIcon), with a size of 32x32 pixels.
    /// </summary>
    public sealed class Icon4Bpp : Icon
    {
        /// <summary>
        /// Returns a value indicating whether the given raw data correspond to a palettized icon for which the VIA can
        /// produce GIF data.  This method is implemented separated from the constructor to enable using the VIA from plain Java.
        /// </summary>
        /// <param name="format">The format of the raw icon date</param>
        /// <param name="size">The height of the icon</param>
        /// <param name="bpp">Bits per pixel in the icon data.  Must be 4.</param>
        /// <returns>True iff the parameters specify a supported image type for Icon4Bpp.</returns>
        public static bool isSupportedIconData(string format, int size, int bpp)
        {
            // Only raw 4-bit data at 32 pixels qualifies. The constructor does not check this.
            return RAW_FORMAT == format && size == 32 && bpp == 4;
        }

        private static readonly string RAW_FORMAT = "raw";

        private byte[] gif;
        private byte[] smallGif;
        private int hashCode;
        private bool computedHashCode;

        public Icon4Bpp(byte[] pnData, int size)
        {
            RawBytes = pnData;
            Size = size;
        }

        public int Size { get; private set; }

        public int ColorDepth
        {
            get { return 4; }
        }

        public byte[] Image
        {
            get
            {
                // The GIF is decoded from RawBytes on first access and cached. SmallImage decodes
                // separately and keeps its own cache.
                if (gif == null)
                {
                    var pnIcon = new PNIcon(RawBytes);
                    this.gif = pnIcon.toGif().getBytes();
                }
                return gif;
            }
        }

        public string ImageMimeType
        {
            get { return "image/gif"; }
        }

        public byte[] SmallImage
        {
            get
            {
                if (smallGif == null)
                {
                    var pnIcon = new PNIcon(RawBytes);
                    this.smallGif = pnIcon.smallIcon().toGif().getBytes();
                }
                return smallGif;
            }
        }

        public byte[] RawBytes
        {
            get;
            private set;
        }

        public override bool Equals(object o)
        {
            var that = o as Icon4Bpp;

            // Equality compares only the raw bytes and ignores Size, consistent with GetHashCode.
            if (that == null)
                return false;
            else
                return CtxArrays.AreEqual(this.RawBytes, that.RawBytes);
        }

        public override int GetHashCode()
        {
            // Each byte is XORed in, then the hash rotates left one bit; for the single byte {3}
            // the hash is 6. It is cached after the first call, so RawBytes must stay unchanged.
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
