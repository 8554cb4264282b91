namespace Obrotro.DeliveryServices.Framework.Web.Helpers
{
    using System;
    using Obrotro.DeliveryServices.Framework.Web.Properties;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

    /// <summary>
    /// Gets the <see cref="Resources"/> strings based on the resource name provided.
    /// </summary>
    public static class FrameworkWebLocaliser
    {
        /// <summary>
        /// Gets the localised string resource.
        /// </summary>
        /// <param name="featureInstance">The feature instance.</param>
        /// <returns>The localised string, from the resource, if found; otherwise, a friendly default value.</returns>
        public static string ParentWebAppNotFound(IFeatureInstance featureInstance)
        {
            // Returns the resource text with the instance id filled into placeholder {0}. If the
            // resource is missing or empty, it falls back to the bare resource key, so the error
            // message is never empty.
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }
            
            string localString = Resources.ParentWebAppNotFound;
            if (!string.IsNullOrEmpty(localString))
            {
                return string.Format(localString, featureInstance.Id);
            }

            return "ParentWebAppNotFound";
        }
    }
}
