using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Web configuration is opened through a replaceable manager, so System.Web is only touched
    /// when web features are used.
    /// </summary>
    public static class WebConfigurationHelper
    {
        private static readonly IConfigurationManager internalManager;

        /// <summary>
        /// Provides direct access to override the configuration manager - if not set, it defaults to an internal wrapper.
        /// </summary>
        public static IConfigurationManager ConfigurationManager { get; set; }

        static WebConfigurationHelper()
        {
            // Must be loaded in a static constructor to avoid issues with assembly load order.
            internalManager = new WebConfigurationManagerWrapper();            
        }
        
        /// <summary>
        /// Creates a configuration reader/writer.
        /// </summary>
        /// <param name="instance">Feature instance whose configuration is read/written.</param>
        /// <returns>A new configutation reader/writer.</returns>
        public static Config.IConfiguration OpenConfiguration(IFeatureInstance instance)
        {
            // The override applies to every web configuration opened after it is set, across the
            // whole process.
            if (ConfigurationManager != null)
            {
                return ConfigurationManager.Open(instance);
            }

            return internalManager.Open(instance);
        }

    }
}
