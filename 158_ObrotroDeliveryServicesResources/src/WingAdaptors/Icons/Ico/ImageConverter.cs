namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;

    using ImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;

    /// <summary>
    /// Resizes icon images and writes them in the image formats that the store serves.
    /// </summary>
    public static class ImageConverter
    {
        /// <summary>
        /// The drawing format for a store image format; null for one that is not written as an image.
        /// </summary>
        public static System.Drawing.Imaging.ImageFormat ConvertImageFormat(ImageFormat format)
        {
            switch (format)
            {
                case ImageFormat.Png:
                    return System.Drawing.Imaging.ImageFormat.Png;
                case ImageFormat.Gif:
                    return System.Drawing.Imaging.ImageFormat.Gif;
                case ImageFormat.Bmp:
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new bitmap of the given size holding the image, keeping its transparency.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var result = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// The image written in the given format.
        /// </summary>
        public static byte[] ConvertToFormat(Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The image at the given size (square), written in the given format.
        /// </summary>
        public static byte[] ConvertImage(Image image, System.Drawing.Imaging.ImageFormat format, int size)
        {
            if (image.Width == size && image.Height == size)
            {
                return ConvertToFormat(image, format);
            }

            using (var resized = ResizeImage(image, size, size))
            {
                return ConvertToFormat(resized, format);
            }
        }
    }
}
