using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    // Handles storing image data associated with a thumb print , operating system format, and desired icon size
    public interface IImageCache
    {
        /// <summary>
        /// An entry is keyed by both thumbprint and query parameters; image holds a result only
        /// when this returns true.
        /// </summary>
        bool TryGetImage(String thumbprint, ImageParametersQuery parameters, out IImageContent image);

        void AddImageToCache(
            string thumbprint,
            ImageParametersQuery parameters,
            IImageContent image);

        void Clear();
    }
}
