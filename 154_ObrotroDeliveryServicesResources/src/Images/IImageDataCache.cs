/*
 * Declares a thumbprint-keyed store of image collections with lookup, an ensure call taking a
 * factory delegate, and clearing.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public interface IImageDataCache
    {
        bool TryGetImageData(string thumbprint, out IImageCollection imageData);

        IImageCollection EnsureImageDataSet(string thumbprint, Func<IImageCollection> imageDataCreator);

        void Clear();
    }
}
