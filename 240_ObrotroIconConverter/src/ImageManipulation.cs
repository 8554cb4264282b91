/*
 * Resizes images onto a fixed-size 32-bit ARGB canvas and lowers color depth. Depths of 8 bits or
 * below go through alpha flattening and EuclideanQuantizer, and 1 bit goes through a gray
 * threshold with Floyd-Steinberg error diffusion. Whenever a method creates a new image, it
 * disposes its input. Callers should therefore use only the returned image and never the one they
 * passed in.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Obrotro.IconConverter.ImageProcessing;
namespace Obrotro.IconConverter {
    public static class ImageManipulation {

        /// <summary>
        /// The source is returned untouched only when its size already equals dstSize. In every
        /// other case it is disposed and a new bitmap is returned.
        /// </summary>
        public static Image ResizeImage(Image srcImage, Size dstSize, bool allowStretch) {
            if (srcImage.Size == dstSize) return srcImage;
            var imageScaleSize = ScaleAspect(srcImage.Size, dstSize, allowStretch);
            // The scaled image is centered horizontally and aligned to the bottom edge. For
            // example, 32x16 into 32x32 without stretching lands at (0,16).
            var imageRectangle = new Rectangle(new Point((dstSize.Width-imageScaleSize.Width)/2, dstSize.Height-imageScaleSize.Height), imageScaleSize);
            var thumb = new Bitmap(dstSize.Width, dstSize.Height, PixelFormat.Format32bppArgb);
            using (var gr = Graphics.FromImage(thumb)) {
                // Downscaling through a thumbnail happens only when both sides shrink. Otherwise
                // bicubic drawing is used when the scaled size differs from the source, and a
                // plain copy when it does not.
                if (dstSize.Width < srcImage.Width && dstSize.Height < srcImage.Height) {
                    ResizeDown(gr, srcImage, imageRectangle);
                } else if (imageScaleSize != srcImage.Size) {
                    ResizeUp(gr, srcImage, imageRectangle);
                } else {
                    gr.DrawImage(srcImage, imageRectangle);
                }
            }
            srcImage.Dispose();
            return thumb;
        }

        private static void ResizeDown(Graphics g, Image srcImage, Rectangle imageRectangle) {
            using (var tmp = srcImage.GetThumbnailImage(imageRectangle.Width, imageRectangle.Height, GetThumbnailImageAbort, IntPtr.Zero)) {
                g.DrawImage(tmp, imageRectangle);
            }
        }

        /// <summary>
        /// GetThumbnailImage requires an abort callback; returning false lets the thumbnail always
        /// complete.
        /// </summary>
        internal static bool GetThumbnailImageAbort() {
            return false;
        }

        private static void ResizeUp(Graphics g, Image srcImage, Rectangle imageRectangle) {
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawImage(srcImage, imageRectangle);
        }

        private static Size ScaleAspect(Size initialSize, Size maxSize, bool allowStretch) {
            // Without stretching, an image that already fits inside maxSize keeps its own size
            // rather than being enlarged.
            if (!allowStretch && maxSize.Height >= initialSize.Height && maxSize.Width >= initialSize.Width) return initialSize;
            // A square into a square needs no ratio math; the target size is returned as is.
            if (initialSize.Height == initialSize.Width && maxSize.Height == maxSize.Width) return maxSize;
            var ratiox = (double)maxSize.Width / initialSize.Width;
            var ratioy = (double)maxSize.Height / initialSize.Height;
            // The smaller ratio keeps the whole image inside maxSize. For example, 64x32 into
            // 16x16 gives ratios 0.25 and 0.5, so the result is 16x8.
            var ratio = Math.Min(ratiox, ratioy);
            var newWidth = (int)(initialSize.Width * ratio);
            var newHeight = (int)(initialSize.Height * ratio);
            newWidth = Math.Min(newWidth, maxSize.Width);
            newHeight = Math.Min(newHeight, maxSize.Height);
            // The result is floored at 1 pixel per side. For example, 256x1 into 16x16 computes
            // 16x0 and returns 16x1.
            newWidth = Math.Max(1, newWidth);
            newHeight = Math.Max(1, newHeight);
            return new Size(newWidth, newHeight);
        }

        public static Image ChangeColorDepth(Image srcImage, short dstBpp) {
            if (dstBpp==1) return ConvertTo1Bpp(srcImage);
            // Depths 16 and 24 are treated as 32 and return the source unchanged.
            if (dstBpp>8) dstBpp = 32;
            if (dstBpp<=8) {
                // Alpha is flattened before quantizing, so the quantizer sees only opaque or fully
                // transparent pixels.
                srcImage = RemoveAlpha(srcImage);
                return EuclideanQuantizer.Convert(srcImage, dstBpp);
            }
            return srcImage;
        }

        public static Image RemoveAlpha(Image image) {
            // An image whose pixel format has no alpha flag is returned as is.
            if ((image.PixelFormat & (PixelFormat.Alpha | PixelFormat.PAlpha)) == PixelFormat.Undefined) return image;
            var src = image as Bitmap;
            // Non-Bitmap and non-32bppArgb images are copied into a new bitmap and the original is
            // disposed, so the fixed 4-byte pixel stride used below holds.
            if (src == null || src.PixelFormat != PixelFormat.Format32bppArgb) {
                src = new Bitmap(image);
                image.Dispose();
            }
            var srcd = src.LockBits(new Rectangle(Point.Empty, src.Size), ImageLockMode.ReadWrite, src.PixelFormat);
            try {
                for (var yy = 0; yy < src.Height; yy++) {
                    for (int xx = 0; xx < src.Width; xx++) {
                        int srcofs = yy*srcd.Stride + xx*4;
                        int val = Marshal.ReadInt32(srcd.Scan0, srcofs);
                        var pixelColor = Color.FromArgb(val);
                        // Alpha below 32 becomes fully transparent. Any higher alpha keeps its
                        // color and becomes fully opaque.
                        if (pixelColor.A < 32) {
                            Marshal.WriteInt32(srcd.Scan0, srcofs, Color.Transparent.ToArgb());
                        } else {
                            Marshal.WriteInt32(srcd.Scan0, srcofs, Color.FromArgb(255, pixelColor).ToArgb());
                        }
                    }
                }
            } finally {
                src.UnlockBits(srcd);
            }
            return src;
        }

        private static Image ConvertTo1Bpp(Image srcImage) {
            var src = srcImage as Bitmap;
            // The input is converted to 32bppArgb when needed, for the same 4-byte pixel layout
            // that the ditherer also assumes.
            if (src == null || src.PixelFormat != PixelFormat.Format32bppArgb) {
                src = new Bitmap(srcImage);
                srcImage.Dispose();
            }
            var srcd = src.LockBits(new Rectangle(Point.Empty, src.Size), ImageLockMode.ReadWrite, src.PixelFormat);
            try {
                for (var yy = 0; yy < src.Height; yy++) {
                    for (int xx = 0; xx < src.Width; xx++) {
                        int srcofs = yy * srcd.Stride + xx * 4;
                        int val = Marshal.ReadInt32(srcd.Scan0, srcofs);
                        var pixelColor = Color.FromArgb(val);
                        if (pixelColor.A < 32) {
                            Marshal.WriteInt32(srcd.Scan0, srcofs, Color.Transparent.ToArgb());
                        } else {
                            // Uses luma weights. For example, (200,100,50) gives 60 + 59 + 5.5 =
                            // 124, which is not above 127 and so maps to black.
                            var grayScale = (int)(pixelColor.R * 0.3 + pixelColor.G * 0.59 + pixelColor.B * 0.11);
                            var newColor = grayScale > 127 ? Color.White : Color.Black;
                            // The diffusion must run before the pixel is overwritten, because
                            // Disperse reads the pixel's old color to compute the error.
                            FloydSteinbergDitherer.Disperse(srcd, xx, yy, newColor);
                            Marshal.WriteInt32(srcd.Scan0, srcofs, newColor.ToArgb());
                        }
                    }
                }
            } finally {
                src.UnlockBits(srcd);
            }
            return src;
        }
    }
}
