namespace Obrotro.DeliveryServices.ResourcesCommon.Web
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.ResourcesCommon.Models;

    /// <summary>
    /// Maps between image formats and mime types.
    /// </summary>
    public static class ImageMimeTypeMap
    {
        /// <summary>
        /// Image format to mime type map.
        /// </summary>
        private static readonly Dictionary<ImageFormat, string> enumToMimeType = new Dictionary<ImageFormat, string>();

        /// <summary>
        /// Mime type to image format map.
        /// If there are two mime types for one image format, the first one will be from here.
        /// </summary>
        private static readonly Dictionary<string, ImageFormat> mimeTypeToEnum = new Dictionary<string,ImageFormat>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ImageMimeTypeMap()
        {
            // Each format and each mime type may be added only once; Dictionary.Add throws on a
            // duplicate, which would fail the type initialiser.
            Add(ImageFormat.Gif, "image/gif");
            Add(ImageFormat.Png, "image/png");
            Add(ImageFormat.Icon, "image/vnd.microsoft.icon");
        }

        /// <summary>
        /// Adds the specified formats to the internal mappings.
        /// </summary>
        /// <param name="format">The image format.</param>
        /// <param name="mimeType">The mime type for this image format.</param>
        private static void Add(ImageFormat format, string mimeType)
        {
            enumToMimeType.Add(format, mimeType);
            // Lookup by mime type ignores case, while the reverse map returns the exact string
            // registered.
            mimeTypeToEnum.Add(mimeType, format);
        }

        /// <summary>
        /// Converts the image format in an internet mime type.
        /// </summary>
        /// <param name="format">The image format.</param>
        /// <returns>An internet mime type.</returns>
        /// <exception cref="KeyNotFoundException">When the mime type for the image format cannot be found.</exception>
        public static string ToMimeType(this ImageFormat format)
        {
            // A format with no registered mime type throws KeyNotFoundException.
            return enumToMimeType[format];
        }

        /// <summary>
        /// Converts the internet mime type in an image format.
        /// </summary>
        /// <returns>True when we have an image format for this mime type.</returns>
        public static bool ParseImageFormat(string mimeType, out ImageFormat format)
        {
            // A null mime type makes TryGetValue throw ArgumentNullException instead of returning
            // false.
            return mimeTypeToEnum.TryGetValue(mimeType, out format);
        }
    }
}
