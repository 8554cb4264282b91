using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Imparts the ability to provide the icon cache.
    /// </summary>
    public interface IIconCacheProvider
    {
        /// <summary>
        /// Gets or sets the image cache.
        /// </summary>
        IImageCache ImageCache { get; set; }
    }
}
