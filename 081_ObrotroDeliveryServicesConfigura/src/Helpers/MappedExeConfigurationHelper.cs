using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Executable configuration is opened through a manager that can be replaced, for example by
    /// tests.
    /// </summary>
    public static class MappedExeConfigurationHelper
    {
        private static readonly IConfigurationManager internalManager;

        /// <summary>
        /// Provides direct access to override the configuration manager - if not set, it defaults to an internal wrapper.
        /// </summary>
        public static IConfigurationManager ConfigurationManager { get; set; }

        static MappedExeConfigurationHelper()
        {
            // Must be loaded in a static constructor to avoid issues with assembly load order.
            internalManager = new MappedExeConfigurationManagerWrapper();
        }

        /// <summary>
        /// Creates a configuration reader/writer.
        /// </summary>
        /// <param name="instance">Feature instance whose configuration is read/written.</param>
        /// <returns>A new configutation reader/writer.</returns>
        public static Config.IConfiguration OpenConfiguration(IFeatureInstance instance)
        {
            // A manager that has been set takes priority over the built-in one; setting it back to
            // null restores the default.
            if (ConfigurationManager != null)
            {
                return ConfigurationManager.Open(instance);
            }

            return internalManager.Open(instance);
        }
    }
}
