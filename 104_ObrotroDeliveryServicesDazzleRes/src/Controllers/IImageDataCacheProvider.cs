using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Imparts the ability to provide the image data cache.
    /// </summary>
    public interface IImageDataCacheProvider
    {
        /// <summary>
        /// Gets or sets the image data cache.
        /// </summary>
        IImageDataCache ImageDataCache { get; set; }
    }
}
