using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

#pragma warning disable 1591

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    public static class IcoConverter
    {
        /// <summary>
        /// Sixteen ARGB uints serialised little-endian, 64 bytes, written as the colour table of
        /// every 4 bpp image.
        /// </summary>
        private static readonly byte[] WindowsDefault16ColourPalette;

        static IcoConverter()
        {
            WindowsDefault16ColourPalette = new uint[]
                                               {
                                                   // Actual colour values are "abgr" in memory, because *everything*'s backwards.
                                                   // Standarised as alpha-red-green-blue for human sanity.
                                                   0xFF000000,
                                                   0xFF800000,
                                                   0xFF008000,
                                                   0xFF808000,
                                                   0xFF000080,
                                                   0xFF800080,
                                                   0xFF008080,
                                                   0xFF808080,
                                                   0xFFC0C0C0,
                                                   0xFFFF0000,
                                                   0xFF00FF00,
                                                   0xFFFFFF00,
                                                   0xFF0000FF,
                                                   0xFFFF00FF,
                                                   0xFF00FFFF,
                                                   0xFFFFFFFF
                                               }.Aggregate(new MemoryStream(),
                                                          (stream, uVal) =>
                                                          {
                                                              // The uint overload writes low byte first, so each
                                                              // value lands in memory as the byte order the
                                                              // comment above describes.
                                                              stream.Write(uVal);
                                                              return stream;
                                                          })
                                                .ToArray();
        }

        /// <summary>
        /// Produce an ICO file binary from an IEnumerable of IWingImages
        /// </summary>
        /// <returns>A byte[] of the ICO created from <paramref name="images"/></returns>
        public static byte[] CreateIcoBytes(IEnumerable<IWingImage> images, OperatingSystemIconFormat targetIconFormat)
        {
            // Null or empty input yields null, not an empty file.
            if (images == null || images.Count() == 0)
            {
                return null;
            }
            // Null entries and images not embeddable for the target format are dropped before
            // counting, so idCount covers only what is written.
            var nonEmptyById = images.Where(x => x != null && x.IsEmbeddableInIco(targetIconFormat));
            // If filtering leaves nothing, null is returned rather than a header with zero
            // entries.
            if (nonEmptyById.Count() == 0)
            {
                return null;
            }
            using (var icoFileStream = new MemoryStream())
            {
                Write(nonEmptyById, targetIconFormat, icoFileStream);
                return icoFileStream.ToArray();
            }
        }

        /// <summary>
        /// Best effort parsing of a byte[] imcoming from wing (Ico) into a list of <c>GRPICONDIRENTRY</c>.
        /// This method WILL fail to fully parse unknown ICO encodings.
        /// </summary>
        /// <returns>A simplistically parsed collection if the provided data successfull follows the expected input. ARGUMENTS PROVIDED THAT ARE INVALID WILL YIELD <c>null</c>.</returns>
        internal static List<GRPICONDIRENTRY> ParseIcoBytes(byte[] icoBytes)
        {
            // Parses only the directory and its entries; image payloads after them are not read or
            // checked.
            using (var icoFileStream = new MemoryStream(icoBytes))
            {
                icoFileStream.Position = 0;
                var header = new GRPICONDIR();
                if (!header.Read(icoFileStream))
                {
                    return null;
                }
                var result = new List<GRPICONDIRENTRY>();
                // Any entry cut short makes the whole parse return null rather than a partial
                // list.
                for (int i = 0; i < header.idCount; i++)
                {
                    var dirEntry = new GRPICONDIRENTRY();
                    if (!dirEntry.Read(icoFileStream))
                    {
                        return null;
                    }
                    result.Add(dirEntry);
                }
                return result;
            }
        }

        /// <summary>
        /// Inplace write from raw to stream. 
        /// Parallels <c>DrawWindow</c>
        /// </summary>
        public static void WriteUnpalletisedBitmap(Stream stream, int width, int height, int bitsPerPixel, byte[] mask,
            byte[] image)
        {
            // Arguments are checked before anything is written, so a failure leaves the stream
            // untouched.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }
            if (bitsPerPixel <= 0)
            {
                throw new ArgumentOutOfRangeException("bitsPerPixel");
            }
            if (mask == null)
            {
                throw new ArgumentNullException("mask");
            }
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // Height is doubled because the stored bitmap stacks the colour rows and the mask
            // rows; a 32 pixel image is written as 64.
            var header = new BITMAPINFOHEADER
            {
                biWidth = width,
                // Umm, this gets dealt with outside the encapsulting software.
                biHeight = height*2,
                biPlanes = 1,
                biBitCount = (ushort) bitsPerPixel,
                biCompression = 0,
                biSizeImage = 0,
                biXPelsPerMeter = 0,
                biYPelsPerMeter = 0,
                biClrUsed = 0,
                biClrImportant = 0
            };
            // Here the mask is placed in icXOR and no icAND is set, unlike the 4 bpp writer.
            var bitmap = new ICONIMAGE {icHeader = header, icColors = image, icXOR = mask};
            bitmap.Write(stream);
        }

        /// <summary>
        /// Do 4BPP.
        /// Parallels <c>DrawWindow</c>
        /// </summary>
        public static void Write4BppPalletisedImage(Stream stream, int width, int height, byte[] mask, byte[] image)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }
            if (mask == null)
            {
                throw new ArgumentNullException("mask");
            }
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            // Palette of 16 entries declared in both biClrUsed and biClrImportant to match the
            // 64-byte table written below.
            var header = new BITMAPINFOHEADER
            {
                biWidth = width,
                biHeight = height*2,
                biPlanes = 1,
                biBitCount = 4,
                biCompression = 0,
                biSizeImage = 0,
                biXPelsPerMeter = 0,
                biYPelsPerMeter = 0,
                biClrUsed = 16,
                biClrImportant = 16
            };
            // Order written is header, palette, image bits, then the mask.
            var bitmap = new ICONIMAGE
            {
                icHeader = header,
                icColors = WindowsDefault16ColourPalette,
                icXOR = image,
                icAND = mask
            };
            bitmap.Write(stream);
        }

        /// <summary>
        /// Works in place on <c>image</c>.
        /// Parallels <c>DrawWindow</c>
        /// </summary>
        public static void MirrorImage(byte[] image, int height, int lineLength)
        {
            int line2Start;
            var buffer = new byte[lineLength];
            for (var line1Start = 0; line1Start < height/2; line1Start++)
            {
                line2Start = (height - 1 - line1Start)*lineLength;
                Array.Copy(image, line1Start*lineLength, buffer, 0, lineLength);
                Array.Copy(image, line2Start, image, line1Start*lineLength, lineLength);
                Array.Copy(buffer, 0, image, line2Start, lineLength);
            }
        }

        /// <summary>
        /// Produce an ICO binary from a collection of images.
        /// https://msdn.microsoft.com/en-us/library/ms997538.aspx
        /// </summary>
        /// <param name="images">The ICO image source data</param>
        /// <param name="targetIconFormat">A template for images where they are missing different <see cref="IImageData"/> values.</param>
        /// <param name="output">Destination for ICO file binary.</param>
        private static void Write(IEnumerable<IWingImage> images, OperatingSystemIconFormat targetIconFormat,
            Stream output)
        {
            // Image bodies are staged in a separate buffer because every directory entry needs its
            // image's length and offset before any image data is written.
            using (var binaryData = new MemoryStream())
            {
                var imageCount = images.Count();
                var icoDir = new GRPICONDIR
                {
                    idReserved = 0,
                    //"Indicates image type: 1 For icons"
                    idType = 1,
                    idCount = (ushort) imageCount
                };
                icoDir.Write(output);

                // First image starts after the header and all entries: 6 + 16 * 3 = 54 for three
                // images.
                var offset = GRPICONDIR.StructSize + (uint) GRPICONDIRENTRY.StructSize*imageCount;
                foreach (var wingImage in images)
                {
                    //A stream positions are relative to the image portion of the binary.
                    long pos = binaryData.Length;
                    wingImage.WriteToIcoStream(binaryData, targetIconFormat);
                    var newPos = binaryData.Length;
                    // Entry length is how much this image grew the buffer; offset adds the buffer
                    // position to the directory size.
                    var length = (uint) (newPos - pos);
                    var offsetPos = (uint) (offset + pos);
                    // Size is cast to byte, so 256 becomes 0, the format's value for 256; Size
                    // above 256 would wrap.
                    var icoEntry = new GRPICONDIRENTRY
                    {
                        //Specifies image width in pixels. Can be any number between 0 and 255. Value 0 means image width is 256 pixels.
                        bWidth = (byte) wingImage.Size,
                        //Specifies image height in pixels. Can be any number between 0 and 255. Value 0 means image height is 256 pixels.
                        bHeight = (byte) wingImage.Size,
                        //Specifies number of colors in the color palette. Should be 0 if the image does not use a color palette.
                        bColorCount = 0,
                        bReserved = 0,
                        wPlanes = 1,
                        wBitCount = (ushort) wingImage.ColorDepth,
                        //Specifies the size of the image's data in bytes
                        dwBytesInRes = length,
                        //Specifies the offset of BMP or PNG data from the beginning of the ICO/CUR file
                        dwImageOffset = offsetPos
                    };
                    icoEntry.Write(output);
                }
                // Image data follows the last entry, which is what the offsets assume.
                output.Write(binaryData.ToArray());
            }
        }
    }
}
#pragma warning restore 1591
