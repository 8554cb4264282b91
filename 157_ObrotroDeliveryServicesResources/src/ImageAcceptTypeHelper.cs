namespace Obrotro.DeliveryServices.ResourcesCommon.Web
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Obrotro.DeliveryServices.ResourcesCommon.Models;

    /// <summary>
    /// Helper component to translate and sort from HTTP accept media types to image formats.
    /// </summary>
    public class ImageAcceptTypeHelper
    {
        /// <summary>
        /// The prioritised image formats when the accept string is generic (i.e. "image/* or "*/*"), in order of priority.
        /// </summary>
        private static readonly ImageFormat[] DefaultPrioritisedImageFormats = new[] {ImageFormat.Png, ImageFormat.Gif};

        /// <summary>
        /// List of wildcard <i>*</i> symbols.
        /// </summary>
        private static readonly string[] WildCards = new[] {@"*/*", @"image/*"};

        /// <summary>
        /// Gets the image accept types for a given served image format.
        /// </summary>
        /// <param name="acceptTypes">The accepted media types of the request.</param>
        /// <returns>
        /// The acceptable image formats, in order of preference.  If no accept types are given, the
        /// default prioritised formats are returned.
        /// </returns>
        public static ImageFormat[] GetImageAcceptTypes(string[] acceptTypes)
        {
            // If no Accept types are specified, just return the default formats.
            if (acceptTypes == null || acceptTypes.Length == 0)
            {
                // A copy is returned so callers cannot alter the shared default array.
                return DefaultPrioritisedImageFormats.ToArray();
            }

            // Convert media type formats to image formats.
            var formats = new List<ImageFormat>();
            // Order follows the Accept header as given; quality values are not read, and unknown
            // or wildcard types are skipped here.
            foreach (string acceptType in acceptTypes)
            {
                ImageFormat format;
                if (ImageMimeTypeMap.ParseImageFormat(acceptType, out format))
                {
                    AddFormat(formats, format);
                }
            }

            // If the caller said: "Anything will do", then add in the preferred image formats
            if (acceptTypes.Any(IsWildcardType))
            {
                foreach (ImageFormat format in DefaultPrioritisedImageFormats)
                {
                    AddFormat(formats, format);
                }
            }

            return formats.ToArray();
        }

        /// <summary>
        /// Add format to list of supported image formats if it is not already present.
        /// </summary>
        /// <param name="formats">The current formats.</param>
        /// <param name="format">The format to add.</param>
        private static void AddFormat(ICollection<ImageFormat> formats, ImageFormat format)
        {
            // Duplicates are dropped and the first position wins, keeping the preference order.
            if (!formats.Contains(format))
            {
                formats.Add(format);
            }
        }

        /// <summary>
        /// Determines whether [is wildcard type] [the specified accept type].
        /// </summary>
        /// <param name="acceptType">Type of the accept.</param>
        /// <returns>Whether the acceptType is a wildcard.</returns>
        private static bool IsWildcardType(string acceptType)
        {
            return WildCards.Contains(acceptType);
        }

        /// <summary>
        /// Formats the supplied image formats.
        /// </summary>
        /// <param name="formats">The formats.</param>
        /// <returns>A formatted string of supported image formats.</returns>
        public static string Format(ImageFormat[] formats)
        {
            var builder = new StringBuilder(string.Empty);
            foreach (ImageFormat format in formats)
            {
                // Each name is followed by a space, so the result has a trailing space; an empty
                // array gives an empty string.
                builder.Append(System.Enum.GetName(typeof(ImageFormat), format) + " ");
            }

            return builder.ToString();
        }
    }
}
