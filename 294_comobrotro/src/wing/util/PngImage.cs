/*
 * Turns raw 32-bit pixel data into PNG bytes. createBitmap copies the pixels into an ARGB bitmap,
 * getBytes optionally redraws that bitmap at a new size, and getPngBytesFromBitmap encodes the
 * result as PNG. Each getBytes call builds a fresh bitmap from pnData and disposes it once the PNG
 * bytes are taken.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// Builds a PNG image from raw 32 bit pixel data (blue, green, red, alpha),
    /// optionally scaled to a different size.
    /// </summary>
    public class PngImage
    {
        private readonly byte[] pnData;
        private readonly int width;
        private readonly int height;

        public PngImage(byte[] pnData, int width, int height)
        {
            this.pnData = pnData;
            this.width = width;
            this.height = height;
        }

        public byte[] getBytes()
        {
            return getBytes(width, height);
        }

        public byte[] getBytes(int scaledWidth, int scaledHeight)
        {
            Bitmap bitmap = createBitmap();
            // Resizing happens only when either dimension differs. The unscaled bitmap is disposed
            // as soon as the scaled copy replaces it.
            if(scaledWidth != width || scaledHeight != height)
            {
                Bitmap scaledBitmap = ResizeBitmap(bitmap, scaledWidth, scaledHeight);
                bitmap.Dispose();
                bitmap = scaledBitmap;
            }
            var data = getPngBytesFromBitmap(bitmap);
            bitmap.Dispose();

            return data;
        }

        private Bitmap createBitmap()
        {
            var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            int pixels = width * height;
            // Pixels are read from the end of pnData, so any bytes before the last 4 * width *
            // height are skipped; for example, 20 bytes for a 2x2 image start at offset 4.
            int start = pnData.Length - 4 * pixels;

            for(int i = 0; i < pixels; i++)
            {
                int x = i % width;
                int y = i / width;
                // Pixels run row by row from the top left, each stored as blue, green, red, alpha.
                int offset = start + i * 4;
                int blue = pnData[offset] & 0xff;
                int green = pnData[offset + 1] & 0xff;
                int red = pnData[offset + 2] & 0xff;
                int alpha = pnData[offset + 3] & 0xff;

                result.SetPixel(x, y, Color.FromArgb(alpha, red, green, blue));
            }
            return result;
        }

        private static byte[] getPngBytesFromBitmap(Bitmap bitmap)
        {
            using(var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                byte[] pnData = stream.ToArray();
                return pnData;
            }
        }

        private static Bitmap ResizeBitmap(Bitmap source, int scaledWidth, int scaledHeight)
        {
            var result = new Bitmap(scaledWidth, scaledHeight, PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(result);
            // The whole source is stretched onto the new canvas with bicubic filtering, so sizes
            // that are not in proportion change the aspect ratio.
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(source, 0, 0, scaledWidth, scaledHeight);
            return result;
        }
    }
}
