using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.GenericApplications.Configuration;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    /// <summary>
    /// Base class for GenericApplicationsSourceFactory and GenericApplicationsTransformerFactory
    /// </summary>
    public abstract class GenericApplicationsFactoryBase
    {
        /// <summary>
        /// GenericApplications configuration section name key
        /// </summary>
        public static readonly string ConfigurationSectionKey = "ConfigurationSection";

        /// <summary>
        /// Get the GenericApplications configuration section (possibly overridden by the provided parameters)
        /// </summary>
        /// <param name="parameters">The wing provided parameters</param>
        /// <returns>A valid <see cref="GenericApplicationsSection"/>.</returns>
        protected static GenericApplicationsSection GetGenericApplicationsConfiguration(Dictionary<string, object> parameters)
        {
            // Parameters may be null or lack the key; a non-string value is treated like a missing
            // one.
            var configSectionName = parameters != null
                ? parameters.GetOrDefault(ConfigurationSectionKey) as string
                : null;

            // An empty name falls back to the default section rather than failing as an unknown
            // section.
            if (string.IsNullOrEmpty(configSectionName))
            {
                return GenericApplicationsManager.GetConfiguration();
            }

            return GenericApplicationsManager.GetConfiguration(configSectionName);
        }
    }
}
