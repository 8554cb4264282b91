/*
 * Writes an image as a one-frame .ico, and reads an .ico back into a GDI+ image or a WPF bitmap.
 * ToIco encodes the pixels itself as a bottom-up DIB (header, optional palette, colour rows, mask)
 * and leaves the directory to IconDir. ToImage lets IconDir parse the data and pick a frame, then
 * IconInfo renders it. ToBitmapSource goes through ToImage and an in-memory PNG.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using Obrotro.IconConverter.Internal;

namespace Obrotro.IconConverter {
    /// <summary>
    /// Converts between .ico data and images.
    /// </summary>
    public static class ConvertIcon {
        /// <summary>
        /// An .ico holding the image as its one frame: a 16 colour frame when lowColor is set, else a
        /// 32 bpp frame with alpha.
        /// </summary>
        public static byte[] ToIco(Image image, bool lowColor) {
            if (image == null) throw new ArgumentNullException("image");
            var bitmap = new Bitmap(image);
            short bpp = lowColor ? (short)4 : (short)32;
            var frame = lowColor ? EncodePalette(bitmap, bpp) : EncodeArgb(bitmap);
            bitmap.Dispose();
            var dir = new IconDir();
            // FromFrame reads the size and depth back from the header just written, so the
            // directory entry matches the frame.
            dir.AddIcon(IconInfo.FromFrame(frame));
            using (var stream = new MemoryStream()) {
                dir.ConvertToIco(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The frame of the .ico that the mode picks for the size and depth, rendered at that size
        /// and depth; null when the mode finds no frame.
        /// </summary>
        public static Image ToImage(byte[] ico, Size size, short bpp, ConversionMode mode) {
            if (ico == null) throw new ArgumentNullException("ico");
            using (var stream = new MemoryStream(ico)) {
                var icon = IconDir.FromStream(stream).FindIconInfo(size, bpp, mode);
                // Only Resize lets the frame be stretched to the requested size.
                return icon == null ? null : icon.ConvertToImage(size, bpp, mode == ConversionMode.Resize);
            }
        }

        public static BitmapSource ToBitmapSource(byte[] ico, Size size, short bpp, ConversionMode mode) {
            using (var image = ToImage(ico, size, bpp, mode)) {
                if (image == null) return null;
                var png = new MemoryStream();
                image.Save(png, ImageFormat.Png);
                png.Position = 0;
                // OnLoad reads the whole PNG when the frame is created, so the frame does not read
                // from the stream later.
                return BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        private static byte[] EncodeArgb(Bitmap bitmap) {
            int width = bitmap.Width, height = bitmap.Height;
            using (var stream = new MemoryStream())
            using (var writer = new NonClosingBinaryWriter(stream)) {
                WriteHeader(writer, width, height, 32, 0);
                // Rows go bottom-up, each pixel as blue, green, red, alpha; 4 bytes per pixel keep
                // every row a multiple of 4, so no padding is needed.
                for (var y = height - 1; y >= 0; y--) {
                    for (var x = 0; x < width; x++) {
                        var color = bitmap.GetPixel(x, y);
                        writer.Write(color.B);
                        writer.Write(color.G);
                        writer.Write(color.R);
                        writer.Write(color.A);
                    }
                }
                WriteMask(writer, bitmap);
                writer.Flush();
                return stream.ToArray();
            }
        }

        private static byte[] EncodePalette(Bitmap bitmap, short bpp) {
            int width = bitmap.Width, height = bitmap.Height, colors = 1 << bpp;
            var palette = new List<int>();
            // Indices come from this reduced copy, while the mask is still taken from the original
            // bitmap's alpha.
            var indexed = new Bitmap(ImageManipulation.ChangeColorDepth(new Bitmap(bitmap), bpp));
            for (var y = 0; y < height; y++) {
                for (var x = 0; x < width; x++) {
                    var rgb = indexed.GetPixel(x, y).ToArgb() & 0xFFFFFF;
                    // The palette keeps the first distinct RGB values in top-down scan order (at
                    // most 16 at 4 bpp), with alpha dropped.
                    if (!palette.Contains(rgb) && palette.Count < colors) palette.Add(rgb);
                }
            }
            using (var stream = new MemoryStream())
            using (var writer = new NonClosingBinaryWriter(stream)) {
                WriteHeader(writer, width, height, bpp, colors);
                for (var i = 0; i < colors; i++) {
                    // An int 0x00RRGGBB written little-endian gives the blue, green, red, zero
                    // byte order of a palette entry; unused entries are zero.
                    writer.Write(i < palette.Count ? palette[i] : 0);
                }
                // Rows are padded to 4 bytes: 16 pixels at 4 bpp give (64 + 31) / 32 * 4 = 8
                // bytes.
                var stride = (width * bpp + 31) / 32 * 4;
                for (var y = height - 1; y >= 0; y--) {
                    var row = new byte[stride];
                    for (var x = 0; x < width; x++) {
                        // A colour missing from the palette gets index 0.
                        var index = Math.Max(0, palette.IndexOf(indexed.GetPixel(x, y).ToArgb() & 0xFFFFFF));
                        var bit = x * bpp;
                        // Pixels fill each byte from the high bits: at 4 bpp, even x lands in the
                        // high nibble (shift 4), odd x in the low one (shift 0).
                        row[bit / 8] |= (byte)(index << (8 - bpp - bit % 8));
                    }
                    writer.Write(row);
                }
                WriteMask(writer, bitmap);
                writer.Flush();
                indexed.Dispose();
                return stream.ToArray();
            }
        }

        private static void WriteHeader(BinaryWriter writer, int width, int height, short bpp, int colors) {
            writer.Write(40);
            writer.Write(width);
            // The height is doubled because the colour rows and the mask rows together count as
            // the bitmap.
            writer.Write(height * 2);
            writer.Write((short)1);
            writer.Write(bpp);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(colors);
            writer.Write(0);
        }

        /// <summary>
        /// The 1 bpp mask: a set bit marks a pixel whose alpha is below half.
        /// </summary>
        private static void WriteMask(BinaryWriter writer, Bitmap bitmap) {
            var stride = (bitmap.Width + 31) / 32 * 4;
            for (var y = bitmap.Height - 1; y >= 0; y--) {
                var row = new byte[stride];
                for (var x = 0; x < bitmap.Width; x++) {
                    // Bits fill each byte from the most significant one, so x = 9 sets 0x40 in
                    // byte 1.
                    if (bitmap.GetPixel(x, y).A < 128) row[x / 8] |= (byte)(0x80 >> (x % 8));
                }
                writer.Write(row);
            }
        }
    }
}
