namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using com.obrotro.wing.core;

    /// <summary>
    /// The image manager.
    /// </summary>
    public interface IResourceImageManager
    {
        /// <summary>
        /// Retrieves a packaged result ImageCollection.
        /// </summary>
        /// <param name="resource">The resource attribute for retrieving image related attribute.</param>
        /// <returns>The Obrotro.DeliveryServices.ResourcesCommon.Models.Images.IImageCollection object.</returns>
        IImageCollection GetImageCollection(Resource resource);
    }
}
