/*
 * Wraps the raw bytes of an ICO file, indexes each image it holds, and returns either the whole
 * ICO or one image re-encoded as a square PNG or GIF of a requested size. The constructor parses
 * the directory once into IconEntries. It classes each entry as PNG or bitmap by whether a PNG
 * header can be read at its offset, and it publishes only square entries as MetaData. GetImage
 * picks the closest entry with FindBestEntry, and GetImageStream then routes that entry by its
 * type. PNG data is decoded directly. A 32bpp bitmap bound for PNG is wrapped in place as an alpha
 * bitmap. Any other bitmap is rebuilt as a standalone BMP. In both bitmap paths, MaskReader reads
 * the 1bpp AND mask at the end of the entry, and its transparent bits become clear or white
 * pixels.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

    using ImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;

    public class WingIco : IImageCollection
    {
        public WingIco(com.obrotro.wing.IcoData icoData)
        {
            if (icoData == null)
            {
                throw new ArgumentNullException("icoData");
            }

            if (icoData.Data == null)
            {
                throw new ArgumentException("icoData");
            }

            // IcoBytes is kept whole, and each entry stores only an offset and length into it, so
            // all later decoding reads from this one array.
            IcoBytes = icoData.Data;
            // A null parse result is treated as no entries, so an unparsable file gives an empty
            // collection here instead of an exception.
            var grpIconDirEntries = IcoConverter.ParseIcoBytes(IcoBytes) ?? new List<GRPICONDIRENTRY>();
            var entries = grpIconDirEntries.Select(grpicondirentry => CreateIcoImageEntry(grpicondirentry, IcoBytes)).ToList();

            IconEntries = new ReadOnlyCollection<IcoImageEntry>(entries);

            // Only square entries are published, so Count can be lower than the number of
            // IconEntries; entries of 16x16, 32x32 and 48x32 give a Count of 2.
            var metaData = IconEntries.Where(entry => entry.Width == entry.Height)
                          .Select(entry => new ImageMetaData { Size = entry.Width, ColorDepth = entry.BitDepth })
                          .ToList();

            MetaData = new ReadOnlyCollection<ImageMetaData>(metaData);
            Count = MetaData.Count;
        }

        internal byte[] IcoBytes { get; private set; }

        internal ReadOnlyCollection<IcoImageEntry> IconEntries { get; private set; }

        public int Count { get; private set; }

        public ReadOnlyCollection<ImageMetaData> MetaData { get; private set; }

        public IImageContent GetIco(OperatingSystemIconFormat targetIconFormat)
        {
            // Large32Bpp output is refused when any entry holds PNG data; every other case,
            // including Large32Bpp for a file with only bitmap entries, returns the original bytes
            // unchanged.
            var hasPngBasedImages = OperatingSystemIconFormat.Large32Bpp.Equals(targetIconFormat) && IconEntries.Any(entry => IcoImageEntry.ImageType.Png.Equals(entry.EntryImageType));

            if (hasPngBasedImages)
            {
                throw new InvalidOperationException("Unable to translate ico to XP format");
            }

            return new ImageContent(IcoBytes, ImageFormat.Ico);
        }

        /// <summary>
        /// Returns null, not an exception, when there are no entries or when the chosen entry
        /// cannot be converted to the requested format.
        /// </summary>
        public IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            if (desiredSize <= 0)
            {
                throw new ArgumentOutOfRangeException("desiredSize");
            }

            // A format that ImageConverter cannot map to a System.Drawing format is rejected
            // before any entry is touched.
            var systemDrawingFormat = ImageConverter.ConvertImageFormat(desiredFormat);
            if (systemDrawingFormat == null)
            {
                throw new ArgumentException("desiredFormat");
            }

            // A missing depth is treated as 32, so the first preference is a 32bpp entry of
            // exactly the requested width.
            var entry = FindBestEntry(desiredSize, desiredDepth ?? 32);
            if (entry == null)
            {
                return null;
            }

            var imageContent = GetImageStream(entry, systemDrawingFormat, desiredSize);
            if (imageContent == null)
            {
                return null;
            }

            return new ImageContent(imageContent, desiredFormat);
        }

        /// <summary>
        /// Internal so the combined collection can re-encode single entries; returns null for an
        /// entry type that is neither PNG nor bitmap.
        /// </summary>
        internal byte[] GetImageStream(IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            switch (entry.EntryImageType)
            {
                case IcoImageEntry.ImageType.Png:
                    return GetImageStreamForPngEntry(entry, targetFormat, targetSize);
                case IcoImageEntry.ImageType.Bitmap:
                    return GetImageStreamForBitmapEntry(entry, targetFormat, targetSize);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The stream is a view over this entry's slice of IcoBytes, so the PNG is decoded without
        /// being copied out first.
        /// </summary>
        private byte[] GetImageStreamForPngEntry(IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            using (var memStream = new MemoryStream(IcoBytes, entry.DataStart, entry.DataLength))
            using (var bitmap = new Bitmap(memStream))
            {
                // GIF has only on/off transparency, so pixels with alpha below 240 are flattened
                // to opaque white before encoding; a pixel at alpha 239 becomes white, while one
                // at 240 keeps its colour.
                if (System.Drawing.Imaging.ImageFormat.Gif.Equals(targetFormat))
                {
                    var whiteColor = Color.White;
                    var width = bitmap.Width;
                    var height = bitmap.Height;
                    for (var x = 0; x < width; x++)
                    {
                        for (var y = 0; y < height; y++)
                        {
                            if (bitmap.GetPixel(x, y).A < 240)
                            {
                                bitmap.SetPixel(x, y, whiteColor);
                            }
                        }
                    }
                }

                // The output is square at targetSize, whatever the entry's own width and height.
                using (var resized = ImageConverter.ResizeImage(bitmap, targetSize, targetSize))
                {
                    return ImageConverter.ConvertToFormat(resized, targetFormat);
                }
            }
        }

        private byte[] GetImageStreamForBitmapEntry(IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            // Only a 32bpp bitmap going to PNG keeps its per-pixel alpha; every other depth or
            // target goes through the mask-based path.
            if (entry.BitDepth == 32 && System.Drawing.Imaging.ImageFormat.Png.Equals(targetFormat))
            {
                return Get32BppAlphaBitmapAsPng(IcoBytes, entry, targetSize);
            }

            return GetTransformedNonAlphaBitmapDataWithMask(IcoBytes, entry, targetFormat, targetSize);
        }

        /// <summary>
        /// Reads the 1bpp AND mask that follows an icon bitmap's colour data. Rows are stored
        /// bottom-up and padded to four bytes, and a set bit marks a transparent pixel.
        /// </summary>
        private class MaskReader
        {
            private static readonly int[] BitMasks = new[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            private readonly int stride;
            private readonly byte[] buffer;
            private readonly int maskStart;
            private readonly int width;
            private readonly int height;

            public MaskReader(byte[] bytes, int maskOffset, int width, int height)
            {
                this.width = width;
                this.height = height;
                this.stride = FindStrideBytes(width);
                this.buffer = bytes;
                this.maskStart = maskOffset;
            }

            /// <summary>
            /// y counts from the top, so for a 16-pixel-high mask y = 0 reads stored row 15.
            /// </summary>
            public bool IsOpaque(int x, int y)
            {
                // NOTE: moving back up to (0,0) which is bottom left corner
                var position = this.maskStart + ((this.height - (y + 1)) * this.stride) + (x / 8);
                var offset = x % 8;
                // The leftmost pixel in each byte is the high bit: for x = 10 the code reads byte
                // x / 8 = 1 and tests BitMasks[2] = 32.
                return (this.buffer[position] & BitMasks[offset]) == 0;
            }
        }

        /// <summary>
        /// Rebuilds the entry's colour bitmap as a standalone BMP that GDI+ can load, then applies
        /// the AND mask pixel by pixel. Only PNG and GIF targets are produced; any other format, or
        /// an unreadable header, yields null.
        /// </summary>
        private static byte[] GetTransformedNonAlphaBitmapDataWithMask(byte[] icoBytes, IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            // NOTE: The standard GDI TransparentColor approach is problematic because it blends with colors that are nearby (above a certain threshold). This lead fringes around the icon.
            BITMAPINFOHEADER biHeader;
            var bitmapBytes = CreateUnmaskedBitmap(icoBytes, entry.DataStart, entry.DataLength, out biHeader);
            if (bitmapBytes == null)
            {
                return null;
            }

            var imageWidth = biHeader.biWidth;
            // The header height covers the colour bitmap and the mask stacked together, so the
            // real image height is half of it.
            var imageHeight = biHeader.biHeight / 2;

            var maskStride = FindStrideBytes(imageWidth);
            var maskSizeBytes = maskStride * imageHeight;
            // The mask is taken as the last maskSizeBytes of the entry; for a 32x32 image the mask
            // stride is FindStrideBytes(32) = 4 bytes, so the mask is the final 128 bytes.
            var maskStart = entry.DataStart + entry.DataLength - maskSizeBytes;
            var maskReader = new MaskReader(icoBytes, maskStart, imageWidth, imageHeight);

            byte[] outputImageContent;
            if (System.Drawing.Imaging.ImageFormat.Png.Equals(targetFormat))
            {
                // PNG output is copied into 32bpp ARGB so that masked pixels can be given alpha 0.
                using (var originalBitmap = CopyImageToPixelFormat(bitmapBytes, PixelFormat.Format32bppArgb))
                {
                    ApplyMaskUsingAlphaTransparency(originalBitmap, maskReader);

                    outputImageContent = ImageConverter.ConvertImage(originalBitmap, targetFormat, targetSize);
                }
            }
            else if (System.Drawing.Imaging.ImageFormat.Gif.Equals(targetFormat))
            {
                // GIF output uses 32bpp RGB, which has no alpha channel, so masked pixels are
                // painted white instead.
                using (var bitmap = CopyImageToPixelFormat(bitmapBytes, PixelFormat.Format32bppRgb))
                {
                    ApplyMaskUsingTransparentColor(bitmap, maskReader);

                    outputImageContent = ImageConverter.ConvertImage(bitmap, targetFormat, targetSize);
                }
            }
            else
            {
                return null;
            }

            return outputImageContent;
        }

        /// <summary>
        /// Returns null when the header cannot be read, when the width or halved height is not
        /// positive, when the depth is not 32, or when the pixel data would run past the entry's
        /// length.
        /// </summary>
        private static byte[] Get32BppAlphaBitmapAsPng(byte[] icoBytes, IcoImageEntry entry, int targetSize)
        {
            /*
                Through trial and error, it seems that 'Large32Bpp' icons have the alpha channel data written in the pixel data using full 32bpp colors.
                This is distinct from the 'Standard' icon which uses true color data (no alpha channel support), and a 1bbp mask to denote transparency.

                Based upon the above, we're going to take the pixel data and write it out using an alpha image.
             */

            var bi = new BITMAPINFOHEADER();
            using (var ms = new MemoryStream(icoBytes, entry.DataStart, entry.DataLength))
            {
                if (!bi.Read(ms))
                {
                    return null;
                }
            }

            var imageWidth = bi.biWidth;
            var imageHeight = bi.biHeight / 2;
            var imageBitCount = bi.biBitCount;

            if (imageWidth <= 0 || imageHeight <= 0 || imageBitCount != 32)
            {
                return null;
            }

            // The byte count uses 64-bit arithmetic so a huge width or height cannot wrap around
            // and pass the length check; a 48x48 entry with a header size of 40 needs 40 + 48 * 4
            // * 48 = 9256 bytes.
            var requiredBytes = bi.biSize + (imageWidth * 4L * imageHeight);
            if ((long)bi.biSize < 0 || requiredBytes > entry.DataLength)
            {
                return null;
            }

            // At 32 bits per pixel each row is exactly four bytes per pixel, so rows carry no
            // padding.
            var stride = FindStrideBytes(imageWidth * imageBitCount);

            // The array is pinned because the Bitmap below reads pixels straight from its memory
            // instead of copying them. The handle is freed only after that Bitmap has been
            // disposed and the PNG encoded.
            var pinnedBytes = System.Runtime.InteropServices.GCHandle.Alloc(icoBytes, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                // Pixel data starts right after the info header, because a 32bpp bitmap has no
                // palette.
                var pixelPtr = new IntPtr(pinnedBytes.AddrOfPinnedObject().ToInt64() + entry.DataStart + bi.biSize);

                using (var bitmap = new Bitmap(imageWidth, imageHeight, stride, PixelFormat.Format32bppArgb, pixelPtr))
                {
                    // Rotate180FlipX amounts to a vertical flip, which puts the bottom-up DIB rows
                    // into top-down order to match MaskReader's top-down y.
                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                    var maskSizeBytes = FindStrideBytes(imageWidth) * imageHeight;
                    var maskStart = entry.DataStart + entry.DataLength - maskSizeBytes;
                    var maskReader = new MaskReader(icoBytes, maskStart, imageWidth, imageHeight);

                    // The mask is applied on top of the alpha channel, so a pixel the mask marks
                    // transparent ends with alpha 0 even if its own alpha was higher.
                    ApplyMaskUsingAlphaTransparency(bitmap, maskReader);

                    return ImageConverter.ConvertImage(bitmap, System.Drawing.Imaging.ImageFormat.Png, targetSize);
                }
            }
            finally
            {
                pinnedBytes.Free();
            }
        }

        /// <summary>
        /// Matches on Width only and tries, in order: exact width and depth, the same width at the
        /// highest depth, the smallest wider entry, then the largest narrower one. Returns null
        /// only when there are no entries. With entries 16/32bpp, 32/8bpp and 48/32bpp, a request
        /// for 32 at 32bpp gets 32/8bpp, 40 gets 48, and 64 gets 48.
        /// </summary>
        private IcoImageEntry FindBestEntry(int size, int depth)
        {
            var entry = IconEntries.FirstOrDefault(e => e.Width == size && e.BitDepth == depth);
            if (entry == null)
            {
                entry =
                    // look for the same size with another depth, then sizes that are larger and those that are smaller
                    IconEntries.Where(e => e.Width == size)
                               .OrderByDescending(e => e.BitDepth)
                               .FirstOrDefault() ??
                    IconEntries.Where(entry1 => entry1.Width > size)
                               .OrderBy(entry1 => entry1.Width)
                               .FirstOrDefault() ??
                    IconEntries.Where(e => e.Width < size) // that are smaller
                               .OrderByDescending(entry1 => entry1.Width) // but become the least smaller
                               .FirstOrDefault();
            }

            return entry;
        }

        /// <summary>
        /// Classifies the entry by trying to read a PNG header at its offset. On success the size
        /// comes from the PNG and the depth is fixed at 32; otherwise width, height and depth come
        /// from the directory entry.
        /// </summary>
        private static IcoImageEntry CreateIcoImageEntry(GRPICONDIRENTRY grpIconDirEntry, byte[] fullIcoData)
        {
            var startOffset = (int)grpIconDirEntry.dwImageOffset;
            var entryLength = (int)grpIconDirEntry.dwBytesInRes;

            using (var ms = new MemoryStream(fullIcoData, startOffset, entryLength))
            {
                var pngHeader = new PngImageHeader();
                if (pngHeader.Read(ms))
                {
                    return new IcoImageEntry
                               {
                                   Width = pngHeader.Width, 
                                   Height = pngHeader.Height, 
                                   DataStart = startOffset, 
                                   DataLength = entryLength, 
                                   BitDepth = 32, 
                                   EntryImageType = IcoImageEntry.ImageType.Png
                               };
                }
            }

            return new IcoImageEntry
                       {
                           Width = grpIconDirEntry.bWidth, 
                           Height = grpIconDirEntry.bHeight, 
                           DataStart = startOffset, 
                           DataLength = entryLength, 
                           BitDepth = grpIconDirEntry.wBitCount, 
                           EntryImageType = IcoImageEntry.ImageType.Bitmap
                       };
        }

        /// <summary>
        /// Sets alpha to 0 but keeps the colour channels of each pixel the mask marks transparent;
        /// pixels the mask marks opaque keep whatever alpha they had.
        /// </summary>
        private static void ApplyMaskUsingAlphaTransparency(Bitmap outputPngBitmap, MaskReader maskReader)
        {
            var width = outputPngBitmap.Width;
            var height = outputPngBitmap.Height;
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    if (!maskReader.IsOpaque(x, y))
                    {
                        var sysDrawingColor = outputPngBitmap.GetPixel(x, y);

                        // make the masked-out pixel fully transparent
                        outputPngBitmap.SetPixel(x, y, Color.FromArgb(0, sysDrawingColor.R, sysDrawingColor.G, sysDrawingColor.B));
                    }
                }
            }
        }

        /// <summary>
        /// Paints each masked-out pixel opaque white, the same white the GIF path uses for
        /// translucent PNG pixels.
        /// </summary>
        private static void ApplyMaskUsingTransparentColor(Bitmap bitmap, MaskReader maskReader)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            var whiteColor = Color.White;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    if (!maskReader.IsOpaque(x, y))
                    {
                        // NOTE: setting this white is a bit against the idea of transparency, but is seemingly the best way to write out a gif that won't have a fringe
                        bitmap.SetPixel(x, y, whiteColor);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the BMP bytes and copies them into a new Bitmap, so the result does not depend
        /// on the stream, which is disposed on return; the caller owns the result and must dispose
        /// it.
        /// </summary>
        private static Bitmap CopyImageToPixelFormat(byte[] originalImageContent, PixelFormat targetPixelFormat)
        {
            using (var memStream = new MemoryStream(originalImageContent))
            using (var originalImage = System.Drawing.Image.FromStream(memStream))
            {
                return CopyImageToPixelFormat(originalImage, targetPixelFormat);
            }
        }

        /// <summary>
        /// If drawing fails, the new bitmap is disposed before the exception is rethrown, so only a
        /// completed copy reaches the caller.
        /// </summary>
        private static Bitmap CopyImageToPixelFormat(System.Drawing.Image originalImage, PixelFormat targetPixelFormat)
        {
            Bitmap newBitmap = null;
            try
            {
                newBitmap = new Bitmap(originalImage.Width, originalImage.Height, targetPixelFormat);
                using (var graphics = Graphics.FromImage(newBitmap))
                {
                    graphics.DrawImageUnscaled(originalImage, 0, 0);
                }

                return newBitmap;
            }
            catch (Exception)
            {
                if (newBitmap != null)
                {
                    newBitmap.Dispose();
                }

                throw;
            }
        }

        /// <summary>
        /// Builds a BMP file in memory from an icon entry: a new file header, a copy of the info
        /// header with the height halved, then the palette and colour pixels copied straight from
        /// the entry, leaving out the trailing mask. bitmapHdr returns the header as read, with its
        /// doubled height.
        /// </summary>
        private static byte[] CreateUnmaskedBitmap(byte[] icoBytes, int entryOffset, int entryLength, out BITMAPINFOHEADER bitmapHdr)
        {
            using (var ms = new MemoryStream(icoBytes, entryOffset, entryLength))
            {
                bitmapHdr = new BITMAPINFOHEADER();
                if (!bitmapHdr.Read(ms))
                {
                    return null;
                }

                var imageWidth = bitmapHdr.biWidth;
                var imageHeight = bitmapHdr.biHeight / 2;
                var imageBitCount = bitmapHdr.biBitCount;
                // For a 32x32 4bpp entry the stride is FindStrideBytes(128) = 16 bytes, the pixels
                // take 512 bytes and the default 16-colour palette takes 64, so 576 data bytes are
                // copied.
                var imageStride = FindStrideBytes(imageWidth * imageBitCount);

                var imageSize = imageStride * imageHeight;
                var paletteSizeBytes = GetPaletteSizeBytes(bitmapHdr);
                var dataSizeBytes = (uint)(paletteSizeBytes + imageSize);

                // Offset points past both headers, where the palette and then the pixels are
                // written.
                var newFileHdr = new BMPFILEHEADER
                                     {
                                         Size = BMPFILEHEADER.StructSize
                                                + BITMAPINFOHEADER.StructSize
                                                + dataSizeBytes, 
                                         Offset = BMPFILEHEADER.StructSize
                                                  + BITMAPINFOHEADER.StructSize
                                     };

                var newBiHeader = new BITMAPINFOHEADER
                                      {
                                          biBitCount = bitmapHdr.biBitCount, 
                                          biClrUsed = bitmapHdr.biClrUsed, 
                                          biClrImportant = bitmapHdr.biClrImportant, 
                                          biCompression = bitmapHdr.biCompression, 
                                          biHeight = bitmapHdr.biHeight / 2, 
                                          biPlanes = bitmapHdr.biPlanes, 
                                          biSize = bitmapHdr.biSize, 
                                          biSizeImage = dataSizeBytes, 
                                          biWidth = bitmapHdr.biWidth, 
                                          biXPelsPerMeter = bitmapHdr.biXPelsPerMeter, 
                                          biYPelsPerMeter = bitmapHdr.biYPelsPerMeter
                                      };

                using (var outputMs = new MemoryStream())
                {
                    newFileHdr.Write(outputMs);
                    newBiHeader.Write(outputMs);
                    // ms.Position sits just after the info header read above, so the copy starts
                    // at the palette.
                    outputMs.Write(icoBytes, entryOffset + (int)ms.Position, (int)dataSizeBytes);

                    return outputMs.ToArray();
                }
            }
        }

        /// <summary>
        /// Depths of 16 bits and above carry no palette. Below that, the palette has biClrUsed
        /// entries of four bytes each, and 0 means the full 2^bpp colours; an 8bpp header with
        /// biClrUsed 0 gives 256 * 4 = 1024 bytes.
        /// </summary>
        private static int GetPaletteSizeBytes(BITMAPINFOHEADER bitmapHdr)
        {
            var bpp = bitmapHdr.biBitCount;
            if (bpp >= 16)
            {
                return 0;
            }

            var numColors = (int)bitmapHdr.biClrUsed;
            if (numColors == 0)
            {
                numColors = 1 << bpp;
            }

            return numColors * 4;
        }

        /// <summary>
        /// Takes a row length in bits and returns it in bytes, rounded up to whole 32-bit words: a
        /// 24bpp row of width 10 is 240 bits, giving 4 * (271 / 32) = 32 bytes. Passing a plain
        /// width gives the stride of a 1bpp mask row.
        /// </summary>
        private static int FindStrideBytes(int bits)
        {
            // NOTE: stride should be a multiple of four
            return 4 * ((bits + 31) / 32);
        }
    }
}
