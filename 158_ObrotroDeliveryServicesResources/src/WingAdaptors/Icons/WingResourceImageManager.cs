namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using System;

    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;

    using com.obrotro.wing.core;

    /// <summary>
    /// The icon images of a resource as WING gives them: its full icon (an ico file), its
    /// multi-image icons, both combined, or else its display icon.
    /// </summary>
    public class WingResourceImageManager : IResourceImageManager
    {
        /// <summary>
        /// The resource's images; null when it has none.
        /// </summary>
        public IImageCollection GetImageCollection(Resource resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            var fullIconData = resource.GetFullIconData();
            var icons = resource.GetMultiImageIcons();
            if (icons == null || icons.Length == 0)
            {
                var displayIcon = resource.GetDisplayIcon();
                icons = displayIcon == null ? null : new[] { displayIcon };
            }

            if (fullIconData != null)
            {
                var ico = new WingIco(fullIconData);
                return icons == null ? ico : new WingCombinedImageCollection(ico, new WingImageCollection(icons));
            }

            return icons == null ? null : new WingImageCollection(icons);
        }
    }
}
