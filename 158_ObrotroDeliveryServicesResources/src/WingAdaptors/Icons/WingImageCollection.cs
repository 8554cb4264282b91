namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;

    using ImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;
    using WingIcon = com.obrotro.wing.Icon;

    /// <summary>
    /// The icon images that a farm sent for a resource (the multi-image icons), as one collection:
    /// combined into an ico file, or one image converted to the size and format asked for.
    /// </summary>
    public class WingImageCollection : IImageCollection
    {
        public WingImageCollection(IEnumerable<WingIcon> icons)
        {
            if (icons == null)
            {
                throw new ArgumentNullException("icons");
            }

            Images = new ReadOnlyCollection<IWingImage>(icons.Where(icon => icon != null).Select(icon => (IWingImage)new WingImage(icon)).ToList());
            MetaData = new ReadOnlyCollection<ImageMetaData>(
                Images.Select(image => new ImageMetaData { Size = image.Size, ColorDepth = image.ColorDepth }).ToList());
            Count = MetaData.Count;
        }

        public ReadOnlyCollection<IWingImage> Images { get; private set; }

        public ReadOnlyCollection<ImageMetaData> MetaData { get; private set; }

        public int Count { get; private set; }

        public IImageContent GetIco(OperatingSystemIconFormat targetIconFormat)
        {
            var icoBytes = IcoConverter.CreateIcoBytes(Images, targetIconFormat);
            return icoBytes == null ? null : new ImageContent(icoBytes, ImageFormat.Ico);
        }

        /// <summary>
        /// The image of the size asked for (of the depth asked for, else the deepest), else the
        /// smallest larger one, else the largest smaller one, converted to that size and format.
        /// </summary>
        public IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            if (desiredSize <= 0)
            {
                throw new ArgumentOutOfRangeException("desiredSize");
            }

            var depth = desiredDepth ?? 32;
            var image = Images.FirstOrDefault(i => i.Size == desiredSize && i.ColorDepth == depth)
                ?? Images.Where(i => i.Size == desiredSize).OrderByDescending(i => i.ColorDepth).FirstOrDefault()
                ?? Images.Where(i => i.Size > desiredSize).OrderBy(i => i.Size).ThenByDescending(i => i.ColorDepth).FirstOrDefault()
                ?? Images.Where(i => i.Size < desiredSize).OrderByDescending(i => i.Size).ThenByDescending(i => i.ColorDepth).FirstOrDefault();

            return image == null ? null : image.Convert(desiredFormat, desiredSize);
        }
    }
}
