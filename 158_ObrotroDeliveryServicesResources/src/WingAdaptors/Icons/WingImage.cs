namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using System;
    using System.Drawing;
    using System.IO;

    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;

    using ImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;
    using WingIcon = com.obrotro.wing.Icon;
    using ImageConverter = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico.ImageConverter;

    /// <summary>
    /// One icon image that a farm sent for a resource, in WING's raw form: 32 bpp (blue, green,
    /// red, alpha pixels, rows top to bottom, at the end of the data) or 4 bpp (a 32x32 mask then
    /// the pixels, rows top to bottom).
    /// </summary>
    public class WingImage : IWingImage
    {
        private readonly WingIcon icon;

        public WingImage(WingIcon icon)
        {
            if (icon == null)
            {
                throw new ArgumentNullException("icon");
            }
            this.icon = icon;
        }

        public int Size
        {
            get { return icon.Size; }
        }

        public int ColorDepth
        {
            get { return icon.ColorDepth; }
        }

        public IImageContent Convert(ImageFormat format, int size)
        {
            var drawingFormat = ImageConverter.ConvertImageFormat(format);
            if (drawingFormat == null)
            {
                return null;
            }

            using (var stream = new MemoryStream(icon.Image))
            using (var bitmap = new Bitmap(stream))
            {
                return new ImageContent(ImageConverter.ConvertImage(bitmap, drawingFormat, size), format);
            }
        }

        public bool IsEmbeddableInIco(OperatingSystemIconFormat iconFormat)
        {
            return ColorDepth == 4 || ColorDepth == 32;
        }

        public void WriteToIcoStream(Stream stream, OperatingSystemIconFormat iconFormat)
        {
            var size = Size;
            if (ColorDepth == 4)
            {
                var maskLineLength = MaskLineLength(size);
                var mask = new byte[maskLineLength * size];
                var pixels = new byte[size * size / 2];
                Array.Copy(icon.RawBytes, 0, mask, 0, mask.Length);
                Array.Copy(icon.RawBytes, icon.RawBytes.Length - pixels.Length, pixels, 0, pixels.Length);

                // An icon's bitmaps run bottom to top.
                IcoConverter.MirrorImage(mask, size, maskLineLength);
                IcoConverter.MirrorImage(pixels, size, size / 2);
                IcoConverter.Write4BppPalletisedImage(stream, size, size, mask, pixels);
                return;
            }

            var lineLength = size * 4;
            var image = new byte[lineLength * size];
            Array.Copy(icon.RawBytes, icon.RawBytes.Length - image.Length, image, 0, image.Length);
            IcoConverter.MirrorImage(image, size, lineLength);
            IcoConverter.WriteUnpalletisedBitmap(stream, size, size, 32, CreateMaskFromAlpha(image, size), image);
        }

        /// <summary>
        /// The AND mask of a 32 bpp image (rows bottom to top, as the image): a set bit for each
        /// fully transparent pixel.
        /// </summary>
        private static byte[] CreateMaskFromAlpha(byte[] image, int size)
        {
            var lineLength = MaskLineLength(size);
            var mask = new byte[lineLength * size];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    if (image[(y * size + x) * 4 + 3] == 0)
                    {
                        mask[y * lineLength + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                }
            }
            return mask;
        }

        /// <summary>
        /// The bytes of a mask row: a bit a pixel, rounded up to whole 32 bit words.
        /// </summary>
        private static int MaskLineLength(int size)
        {
            return ((size + 31) / 32) * 4;
        }
    }
}
