/*
 * Joins an ICO-backed collection with a second image collection, serving images wider than 64
 * pixels from the ICO and all other sizes from the second collection. The constructor records
 * whether the ICO holds any such large entries; when it holds none, every call goes straight to
 * the second collection. For a Unified ICO request with large entries present, those entries are
 * re-encoded as PNG, wrapped in PngWingImage and appended to the second collection's images before
 * a new ICO is built. MetaData and Count come from the ICO collection alone.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;
    using Obrotro.DeliveryServices.WING.Adaptors;

    using ImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;

    public class WingCombinedImageCollection : IImageCollection
    {
        private readonly WingIco icoCollection;
        private readonly WingImageCollection iconsCollection;
        private readonly bool icoHasLargeImages;

        public WingCombinedImageCollection(WingIco icoCollection, WingImageCollection iconsCollection)
        {
            if (icoCollection == null)
            {
                throw new ArgumentNullException("icoCollection");
            }

            if (iconsCollection == null)
            {
                throw new ArgumentNullException("iconsCollection");
            }

            this.icoCollection = icoCollection;
            this.iconsCollection = iconsCollection;

            this.icoHasLargeImages = icoCollection.IconEntries.Any(IsLargeImage);

            // The size lists are built only when verbose tracing is on, so the sorting costs
            // nothing otherwise.
            if (TraceHelper.Tracer.TraceVerbose)
            {
                var iconSizes = iconsCollection.MetaData.Select(md => md.Size)
                                               .Distinct()
                                               .OrderBy(size => size);

                var icoIconSizes = icoCollection.MetaData.Select(md => md.Size)
                                                  .Distinct()
                                                  .OrderBy(size => size);
                TraceHelper.Tracer.WriteVerbose("Combined ico + multi-image collection icons sizes {0} ico sizes {1}", ToArrayString(iconSizes), ToArrayString(icoIconSizes));
            }

            MetaData = icoCollection.MetaData;
            Count = MetaData.Count;
        }

        public ReadOnlyCollection<ImageMetaData> MetaData { get; private set; }

        public int Count { get; private set; }

        public IImageContent GetIco(OperatingSystemIconFormat icoFormat)
        {
            // Large images are merged only for the Unified format; any other format, or an ICO
            // without large entries, is served wholly by the second collection.
            var needToAppendLargeImages = OperatingSystemIconFormat.Unified.Equals(icoFormat) && this.icoHasLargeImages;

            if (!needToAppendLargeImages)
            {
                // NOTE: LHS doesn't have the large images, so it appears we're talking to CR.
                return this.iconsCollection.GetIco(icoFormat);
            }

            var aggregateCollection = new List<IWingImage>(iconsCollection.Images);
            // Each large entry is encoded as PNG at its own width, so a 256-wide entry stays 256
            // pixels.
            aggregateCollection.AddRange(
                this.icoCollection.IconEntries.Where(IsLargeImage)
                    .Select(
                        data => new PngWingImage(data, this.icoCollection.GetImageStream(data, System.Drawing.Imaging.ImageFormat.Png, data.Width))));

            // Returns null when CreateIcoBytes produces no bytes.
            var icoBytes = IcoConverter.CreateIcoBytes(aggregateCollection, icoFormat);
            if (icoBytes != null)
            {
                return new ImageContent(icoBytes, ImageFormat.Ico);
            }

            return null;
        }

        public IImageContent GetImage(
            ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            // A 128-pixel request goes to the ICO only when the ICO has a large entry; a 48-pixel
            // request always goes to the second collection.
            if (!this.icoHasLargeImages || !IsLargeImageSize(desiredSize))
            {
                return this.iconsCollection.GetImage(desiredFormat, desiredSize, desiredDepth);
            }

            return this.icoCollection.GetImage(desiredFormat, desiredSize, desiredDepth);
        }

        private static bool IsLargeImage(Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico.IcoImageEntry icoImageEntry)
        {
            return IsLargeImageSize(icoImageEntry.Width);
        }

        /// <summary>
        /// The threshold is strict: 64 does not count as large, and 65 does.
        /// </summary>
        private static bool IsLargeImageSize(int size)
        {
            return size > 64;
        }

        private static string ToArrayString<T>(IEnumerable<T> iconSizes)
        {
            return "[" + string.Join(",", iconSizes.Select(s => s.ToString()).ToArray()) + "]";
        }

        /// <summary>
        /// Adapts the pre-encoded PNG of a large ICO entry so it can be written into a new ICO. It
        /// is written raw and only into Unified ICOs, and Convert is not supported.
        /// </summary>
        private class PngWingImage : IWingImage
        {
            private readonly IcoImageEntry entry;
            private readonly byte[] content;

            public PngWingImage(IcoImageEntry entry, byte[] content)
            {
                this.entry = entry;
                this.content = content;
            }

            public int Size
            {
                get
                {
                    return this.entry.Width;
                }
            }

            public int ColorDepth
            {
                get
                {
                    return this.entry.BitDepth;
                }
            }

            public IImageContent Convert(ImageFormat format, int size)
            {
                throw new NotSupportedException();
            }

            public bool IsEmbeddableInIco(OperatingSystemIconFormat iconFormat)
            {
                return OperatingSystemIconFormat.Unified.Equals(iconFormat);
            }

            public void WriteToIcoStream(System.IO.Stream stream, OperatingSystemIconFormat iconFormat)
            {
                stream.Write(this.content, 0, this.content.Length);
            }
        }
    }
}
