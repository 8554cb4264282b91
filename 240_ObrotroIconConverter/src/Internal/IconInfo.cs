/*
 * Holds one frame's raw data with the size and depth read from it, measures it against a requested
 * size and depth for IconDir's search, and decodes it into a 32 bpp bitmap. PNG frames go through
 * GDI+; DIB frames are decoded pixel by pixel, taking transparency from alpha or from the 1 bpp
 * mask.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Obrotro.IconConverter.Internal {
    /// <summary>
    /// One frame of an icon: its size, colour depth and data, which is either a PNG file or a DIB
    /// (a BITMAPINFOHEADER of twice the frame's height, the palette, the colour rows and the 1 bpp
    /// transparency mask, all rows bottom-up and padded to 4 bytes).
    /// </summary>
    internal class IconInfo {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47 };
        /// <summary>
        /// The smallest header accepted; larger headers are allowed, and the palette is read after
        /// whatever size the header states.
        /// </summary>
        private const int InfoHeaderSize = 40;

        private IconInfo(byte[] data, Size imageSize, short bpp) {
            Data = data;
            ImageSize = imageSize;
            Bpp = bpp;
        }

        public byte[] Data { get; private set; }

        public Size ImageSize { get; private set; }

        public short Bpp { get; private set; }

        public static IconInfo FromFrame(byte[] data) {
            if (IsPng(data)) {
                if (data.Length < 24) throw new InvalidDataException("The PNG frame is truncated.");
                // Width and height sit big-endian at bytes 16 and 20, after the signature and the
                // first chunk's length and type; PNG frames are always counted as 32 bpp.
                return new IconInfo(data, new Size(ReadBigEndian(data, 16), ReadBigEndian(data, 20)), 32);
            }
            if (data.Length < InfoHeaderSize || BitConverter.ToInt32(data, 0) < InfoHeaderSize) {
                throw new InvalidDataException("The icon frame has no bitmap header.");
            }
            // The stored height covers colour and mask rows, so it is halved: 64 gives a 32 pixel
            // frame.
            var size = new Size(BitConverter.ToInt32(data, 4), BitConverter.ToInt32(data, 8) / 2);
            return new IconInfo(data, size, BitConverter.ToInt16(data, 14));
        }

        public bool IsSameFormat(IconInfo other) {
            return other != null && ImageSize == other.ImageSize && Bpp == other.Bpp;
        }

        /// <summary>
        /// The frame's area less the given size's area: 0 for the same size.
        /// </summary>
        public int CompareToResolution(Size size) {
            if (ImageSize == size) return 0;
            var difference = ImageSize.Width * ImageSize.Height - size.Width * size.Height;
            // Equal areas of different shape fall back to the width difference: 16x64 against
            // 32x32 gives -16, not 0.
            return difference != 0 ? difference : ImageSize.Width - size.Width;
        }

        /// <summary>
        /// The frame's colour depth less the given one.
        /// </summary>
        public int CompareToBpp(short bpp) {
            return Bpp - bpp;
        }

        public Image ConvertToImage(Size size, short bpp, bool allowStretch) {
            Image image = Decode();
            image = ImageManipulation.ResizeImage(image, size, allowStretch);
            return ImageManipulation.ChangeColorDepth(image, bpp);
        }

        /// <summary>
        /// The frame as a 32 bpp ARGB bitmap.
        /// </summary>
        public Bitmap Decode() {
            if (IsPng(Data)) {
                using (var stream = new MemoryStream(Data)) {
                    using (var png = Image.FromStream(stream)) {
                        // Image.FromStream needs its stream while the image lives, so the pixels
                        // are copied into a new Bitmap before the stream is closed.
                        return new Bitmap(png);
                    }
                }
            }
            int width = ImageSize.Width, height = ImageSize.Height;
            int headerSize = BitConverter.ToInt32(Data, 0);
            // The header's used-colour count at offset 32, or 1 << Bpp when that is 0 (16 for 4
            // bpp); frames above 8 bpp have no palette.
            int colors = Bpp <= 8 ? (BitConverter.ToInt32(Data, 32) != 0 ? BitConverter.ToInt32(Data, 32) : 1 << Bpp) : 0;
            int paletteOffset = headerSize;
            int pixelOffset = paletteOffset + colors * 4;
            // Rows are padded to 4 bytes: 10 pixels at 24 bpp take (240 + 31) / 32 * 4 = 32 bytes.
            int stride = (width * Bpp + 31) / 32 * 4;
            int maskOffset = pixelOffset + stride * height;
            int maskStride = (width + 31) / 32 * 4;
            // Data too short for the whole mask skips the mask step, keeping the colours decoded
            // below.
            bool hasMask = Data.Length >= maskOffset + maskStride * height;
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            bool anyAlpha = false;
            for (var y = 0; y < height; y++) {
                // Rows are stored bottom-up, so image row 0 is read from the last stored row.
                var row = pixelOffset + (height - 1 - y) * stride;
                for (var x = 0; x < width; x++) {
                    Color color;
                    switch (Bpp) {
                        case 32:
                            color = Color.FromArgb(Data[row + x * 4 + 3], Data[row + x * 4 + 2], Data[row + x * 4 + 1], Data[row + x * 4]);
                            // A 32 bpp frame whose alpha bytes are all 0 is treated as having no
                            // alpha.
                            anyAlpha |= color.A != 0;
                            break;
                        case 24:
                            color = Color.FromArgb(Data[row + x * 3 + 2], Data[row + x * 3 + 1], Data[row + x * 3]);
                            break;
                        default:
                            var bit = x * Bpp;
                            // At 1 bpp, x = 3 is bit 3, shifted right by 8 - 1 - 3 = 4 and masked
                            // with 1.
                            var index = (Data[row + bit / 8] >> (8 - Bpp - bit % 8)) & ((1 << Bpp) - 1);
                            var entry = paletteOffset + index * 4;
                            // Palette entries are blue, green, red, unused; the colour comes out
                            // opaque.
                            color = Color.FromArgb(Data[entry + 2], Data[entry + 1], Data[entry]);
                            break;
                    }
                    bitmap.SetPixel(x, y, color);
                }
            }
            // Frames without alpha take their transparency from the mask.
            if (Bpp != 32 || !anyAlpha) {
                for (var y = 0; y < height && hasMask; y++) {
                    var row = maskOffset + (height - 1 - y) * maskStride;
                    for (var x = 0; x < width; x++) {
                        var transparent = (Data[row + x / 8] & (0x80 >> (x % 8))) != 0;
                        // A set mask bit makes the pixel transparent; every other pixel is made
                        // fully opaque.
                        bitmap.SetPixel(x, y, transparent ? Color.Transparent : Color.FromArgb(255, bitmap.GetPixel(x, y)));
                    }
                }
            }
            return bitmap;
        }

        private static bool IsPng(byte[] data) {
            // Data shorter than the signature is taken as a DIB.
            if (data.Length < PngSignature.Length) return false;
            for (var i = 0; i < PngSignature.Length; i++) {
                if (data[i] != PngSignature[i]) return false;
            }
            return true;
        }

        private static int ReadBigEndian(byte[] data, int offset) {
            // Most significant byte first: 00 00 01 00 gives 256.
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
