/*
 * Parses .ico data into IconInfo frames, writes frames back out as .ico data, and picks the frame
 * that best fits a requested size and depth. The directory is only a container here; each frame's
 * size and depth come from IconInfo reading the frame data itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Obrotro.IconConverter.Internal {
    /// <summary>
    /// The frames of an .ico file: a 6 byte header (reserved 0, type 1, count), one 16 byte
    /// directory entry per frame, then the frames' data (a DIB or a PNG each).
    /// </summary>
    internal class IconDir {
        private const short IcoType = 1;
        private const int HeaderSize = 6;
        private const int EntrySize = 16;

        public IconDir() {
            IconList = new List<IconInfo>();
        }

        public List<IconInfo> IconList { get; private set; }

        public void AddIcon(IconInfo icon) {
            IconList.Add(icon);
        }

        /// <summary>
        /// Reads an .ico file; data that is no icon throws InvalidDataException.
        /// </summary>
        public static IconDir FromStream(Stream stream) {
            byte[] data;
            using (var buffer = new MemoryStream()) {
                stream.CopyTo(buffer);
                data = buffer.ToArray();
            }
            // The whole stream is buffered first so entries can point anywhere in it.
            if (data.Length < HeaderSize || BitConverter.ToInt16(data, 0) != 0 || BitConverter.ToInt16(data, 2) != IcoType) {
                throw new InvalidDataException("The data is not in .ico format.");
            }
            int count = BitConverter.ToUInt16(data, 4);
            if (data.Length < HeaderSize + count * EntrySize) {
                throw new InvalidDataException("The .ico directory is truncated.");
            }
            var dir = new IconDir();
            for (var i = 0; i < count; i++) {
                var entry = HeaderSize + i * EntrySize;
                // Only each entry's length and offset are read; the width, height and depth bytes
                // of the entry are ignored.
                var length = BitConverter.ToInt32(data, entry + 8);
                var offset = BitConverter.ToInt32(data, entry + 12);
                // The sum is taken as a long so a large offset plus length cannot wrap past the
                // check.
                if (length < 0 || offset < 0 || (long)offset + length > data.Length) {
                    throw new InvalidDataException("An .ico frame lies outside the data.");
                }
                var frame = new byte[length];
                Buffer.BlockCopy(data, offset, frame, 0, length);
                dir.AddIcon(IconInfo.FromFrame(frame));
            }
            return dir;
        }

        public void ConvertToIco(Stream stream) {
            using (var writer = new NonClosingBinaryWriter(stream)) {
                writer.Write((short)0);
                writer.Write(IcoType);
                writer.Write((short)IconList.Count);
                // Frame data starts right after the directory: with 2 frames, at 6 + 2 * 16 = 38.
                var offset = HeaderSize + IconList.Count * EntrySize;
                foreach (var icon in IconList) {
                    // A byte cannot hold 256, so sizes of 256 and above are written as 0.
                    writer.Write((byte)(icon.ImageSize.Width >= 256 ? 0 : icon.ImageSize.Width));
                    writer.Write((byte)(icon.ImageSize.Height >= 256 ? 0 : icon.ImageSize.Height));
                    // The colour count is 1 << bpp below 8 bpp, such as 16 for 4 bpp, and 0
                    // otherwise.
                    writer.Write((byte)(icon.Bpp < 8 ? 1 << icon.Bpp : 0));
                    writer.Write((byte)0);
                    writer.Write((short)1);
                    writer.Write(icon.Bpp);
                    writer.Write(icon.Data.Length);
                    writer.Write(offset);
                    offset += icon.Data.Length;
                }
                foreach (var icon in IconList) {
                    writer.Write(icon.Data);
                }
            }
        }

        public IconInfo FindIconInfo(Size size, short bpp, ConversionMode mode) {
            IconInfo best = null;
            foreach (var icon in IconList) {
                if (mode == ConversionMode.SameResolutionLowerColorDepth) {
                    // Only frames of exactly the requested size and no deeper than the requested
                    // depth qualify; the deepest wins, the first of equal depths is kept, and null
                    // comes back when none qualify.
                    if (icon.CompareToResolution(size) != 0 || icon.Bpp > bpp) continue;
                    if (best == null || icon.Bpp > best.Bpp) best = icon;
                } else if (best == null || IsCloser(icon, best, size, bpp)) {
                    best = icon;
                }
            }
            return best;
        }

        private static bool IsCloser(IconInfo icon, IconInfo best, Size size, short bpp) {
            var sizeDistance = Math.Abs(icon.CompareToResolution(size));
            var bestSizeDistance = Math.Abs(best.CompareToResolution(size));
            // Asking for 32x32, a 16x16 frame (distance 768) beats a 48x48 one (1280) whatever
            // their depths; only equal size distances fall back to depth, and a tie keeps the
            // current best.
            if (sizeDistance != bestSizeDistance) return sizeDistance < bestSizeDistance;
            return Math.Abs(icon.CompareToBpp(bpp)) < Math.Abs(best.CompareToBpp(bpp));
        }
    }
}
