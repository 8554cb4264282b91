using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public interface IImageCollection
    {
        int Count { get; }
        ReadOnlyCollection<ImageMetaData> MetaData { get; }
        IImageContent GetIco(OperatingSystemIconFormat targetIconFormat);
        /// <summary>
        /// desiredDepth is nullable so that a request can leave the colour depth unspecified.
        /// </summary>
        IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth);
    }

    /// <summary>
    /// XP is 0 and so the default format.
    /// </summary>
    public enum OperatingSystemIconFormat
    {
        XP,
        Vista,

        // The names other versions of the callers use for the same members.
        Win32 = XP,
        Large32Bpp = XP,
        Unified = Vista,
    }
}
