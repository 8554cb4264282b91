/*
 * Exposes ICO operations on byte arrays and streams: merging two icons, cutting an icon down to a
 * fixed set of frames, listing frame formats, splitting into one-frame icons, and finding the
 * frame that fits a requested size and depth. Each byte[] overload wraps its input in a
 * MemoryStream and hands it to the matching Stream overload. Every Stream overload parses its
 * input with IconDir.FromStream. Methods that produce an icon build or change an IconDir and write
 * it with ConvertToIco.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Obrotro.IconConverter.Internal;
using Obrotro.IconConverter.Properties;
namespace Obrotro.IconConverter {
    public static class FormatIco {
        public static byte[] CombineIcos(byte[] ico1, byte[] ico2) {
            if (ico1 == null) throw new ArgumentNullException("ico1");
            if (ico2 == null) throw new ArgumentNullException("ico2");
            using (var resultStream = new MemoryStream()) {
                using (var stream1 = new MemoryStream(ico1)) {
                    using (var stream2 = new MemoryStream(ico2)) {
                        // Both input streams are disposed once the merge is written, while
                        // resultStream stays open so ToArray can still read it.
                        CombineIcos(stream1, stream2, resultStream);
                    }
                }
                return resultStream.ToArray();
            }
        }

        /// <summary>
        /// Frames of ico2 are appended only when ico1 holds no frame of the same format, so ico1
        /// wins on duplicates.
        /// </summary>
        public static void CombineIcos(Stream ico1, Stream ico2, Stream outputStream) {
            if (ico1 == null) throw new ArgumentNullException("ico1");
            if (ico2 == null) throw new ArgumentNullException("ico2");
            if (outputStream == null) throw new ArgumentNullException("outputStream");
            var iconDir1 = IconDir.FromStream(ico1);
            var iconDir2 = IconDir.FromStream(ico2);
            // Each frame of ico2 is compared against iconDir1's list with a linear scan, so the
            // work grows with the product of the two frame counts.
            foreach (var iconInfo in iconDir2.IconList) {
                var found = false;
                foreach (var compareIconInfo in iconDir1.IconList) {
                    if (compareIconInfo.IsSameFormat(iconInfo)) {
                        found = true;
                        break;
                    }
                }
                if (!found) iconDir1.AddIcon(iconInfo);
            }
            // iconDir1 is modified in place and then serialized, so the output holds all of ico1's
            // frames plus the ico2 frames that were accepted.
            iconDir1.ConvertToIco(outputStream);
        }

        public static byte[] OptimizeIco(byte[] ico) {
            if (ico == null) throw new ArgumentNullException("ico");
            using (var outputStream = new MemoryStream()) {
                using (var stream = new MemoryStream(ico)) {
                    OptimizeIco(stream, outputStream);
                }
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// 32x32      4-bit, created if not present
        /// 32x32      highest color depth of at least 8-bit, if present
        /// 16x16      highest color depth of at least 4-bit, if present
        /// 48x48      highest color depth of at least 4-bit, if present
        /// </summary>
        public static void OptimizeIco(Stream inputStream, Stream outputStream) {
            if (inputStream == null) throw new ArgumentNullException("inputStream");
            if (outputStream == null) throw new ArgumentNullException("outputStream");
            var iconDir = IconDir.FromStream(inputStream);
            // The result is assembled from scratch, so frames of the input that match none of the
            // four lookups below are dropped.
            var newDir = new IconDir();
            // FindOrCreate's result is added without a null check, unlike the three optional
            // frames that follow.
            newDir.AddIcon(FindOrCreate(iconDir, IconSize.S32, 4));
            // The 8-bit floor keeps the 4-bit frame added above from being picked a second time
            // here.
            var icon = FindHighestBpp(iconDir, IconSize.S32, 8);
            if (icon != null) newDir.AddIcon(icon);
            icon = FindHighestBpp(iconDir, IconSize.S16, 4);
            if (icon != null) newDir.AddIcon(icon);
            icon = FindHighestBpp(iconDir, IconSize.S48, 4);
            if (icon != null) newDir.AddIcon(icon);
            newDir.ConvertToIco(outputStream);
        }

        /// <summary>
        /// Takes the closest frame and returns it when size and depth both match exactly. Otherwise
        /// it renders that frame to an image at the requested size and depth, encodes the image as
        /// a one-frame ICO, and parses it back to get an IconInfo.
        /// </summary>
        private static IconInfo FindOrCreate(IconDir iconDir, Size size, short bpp) {
            var icon = iconDir.FindIconInfo(size, bpp, ConversionMode.Closest);
            // A zero result from both comparisons means an exact match, so the frame can be reused
            // without re-encoding.
            if (icon.CompareToResolution(size) == 0 && icon.CompareToBpp(bpp) == 0) return icon;
            var image = icon.ConvertToImage(size, bpp, false);
            // The second argument is true only when the requested depth is 4 bits.
            var ico = ConvertIcon.ToIco(image, bpp == 4);
            using (var stream = new MemoryStream(ico)) {
                var dir = IconDir.FromStream(stream);
                // The encoded icon holds a single frame, so index 0 is the converted frame.
                return dir.IconList[0];
            }
        }

        /// <summary>
        /// Asks for a frame of the given size at 32 bpp in SameResolutionLowerColorDepth mode, then
        /// applies a floor on its depth.
        /// </summary>
        private static IconInfo FindHighestBpp(IconDir iconDir, Size size, short minBpp) {
            var icon = iconDir.FindIconInfo(size, 32, ConversionMode.SameResolutionLowerColorDepth);
            if (icon == null) return null;
            // The frame is kept only when CompareToBpp(32) is at least minBpp - 32. For minBpp 8
            // that bound is -24, and for minBpp 4 it is -28.
            if (icon.CompareToBpp(32) < minBpp - 32) return null;
            return icon;
        }

        public static IList<IconFormatInfo> GetIconFormatInfo(byte[] ico) {
            if (ico == null) throw new ArgumentNullException("ico");
            using (var stream = new MemoryStream(ico)) {
                return GetIconFormatInfo(stream);
            }
        }

        public static IList<IconFormatInfo> GetIconFormatInfo(Stream inputStream) {
            if (inputStream == null) throw new ArgumentNullException("inputStream");
            var list = new List<IconFormatInfo>();
            var iconDir = IconDir.FromStream(inputStream);
            foreach (var iconInfo in iconDir.IconList) {
                // Produces one entry per frame, in the directory's order, with that frame's size
                // and depth.
                list.Add(new IconFormatInfo(iconInfo.ImageSize, iconInfo.Bpp));
            }
            return list;
        }

        public static IList<byte[]> SplitIcoByFormat(byte[] ico) {
            if (ico == null) throw new ArgumentNullException("ico");
            using (var stream = new MemoryStream(ico)) {
                return SplitIcoByFormat(stream);
            }
        }

        public static IList<byte[]> SplitIcoByFormat(Stream inputStream) {
            if (inputStream == null) throw new ArgumentNullException("inputStream");
            var list = new List<byte[]>();
            var iconDir = IconDir.FromStream(inputStream);
            // Each frame goes into a new directory of its own, so the returned list has one
            // single-frame icon per input frame.
            foreach (var iconInfo in iconDir.IconList) {
                var dir = new IconDir();
                dir.AddIcon(iconInfo);
                using (var stream = new MemoryStream()) {
                    dir.ConvertToIco(stream);
                    list.Add(stream.ToArray());
                }
            }
            return list;
        }

        public static IconFormatInfo FindFormat(byte[] data, IconFormatInfo format, ConversionMode conversionMode) {
            // Only format is checked here; a null data argument is rejected by the overload this
            // delegates to.
            if (format == null) throw new ArgumentNullException("format");
            return FindFormat(data, format.ImageSize, format.Bpp, conversionMode);
        }

        public static IconFormatInfo FindFormat(byte[] data, Size size, short bpp, ConversionMode conversionMode) {
            if (data == null) throw new ArgumentNullException("data");
            using (var stream = new MemoryStream(data)) {
                return FindFormat(stream, size, bpp, conversionMode);
            }
        }

        public static IconFormatInfo FindFormat(Stream data, IconFormatInfo format, ConversionMode conversionMode) {
            if (format == null) throw new ArgumentNullException("format");
            return FindFormat(data, format.ImageSize, format.Bpp, conversionMode);
        }

        public static IconFormatInfo FindFormat(Stream data, Size size, short bpp, ConversionMode conversionMode) {
            if (data == null) throw new ArgumentNullException("data");
            // Both sides must lie between 1 and 256 inclusive. For example, 0x16 or 300x300 is
            // rejected before any data is read.
            if (size.Width < 1 || size.Height < 1 || size.Width > 256 || size.Height > 256) {
                throw new ArgumentException(Resources.InvalidSize, "size");
            }
            // Only depths 1, 4, 8, 16, 24 and 32 reach the parser. Any other value, such as 2,
            // throws without touching the stream.
            switch (bpp) {
                case 1:
                case 4:
                case 8:
                case 16:
                case 24:
                case 32:
                    var dir = IconDir.FromStream(data);
                    if (dir == null) throw new ArgumentException(Resources.NotIcoFormat, "data");
                    var iconInfo = dir.FindIconInfo(size, bpp, conversionMode);
                    // Returns a fresh IconFormatInfo with the matched frame's own size and depth,
                    // which under a non-exact mode can differ from the request.
                    if (iconInfo != null) return new IconFormatInfo(iconInfo.ImageSize, iconInfo.Bpp);
                    return null;
                default:
                    throw new ArgumentException(Resources.InvalidColorDepth, "bpp");
            }
        }
    }
}
