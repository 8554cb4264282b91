/*
 * Reads the ICA launch defaults section into an IcaLaunchDefaultsConfiguration. The client type
 * and template name are left null when their settings are empty.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    /// <summary>
    /// A parser to read ICA launch default configuration settings.
    /// </summary>
    public class IcaLaunchDefaultsConfigurationParser : AbstractBaseConfigurationParser<IcaLaunchDefaultsConfigurationSection>
    {
        /// <summary>
        /// The default section name
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/icaLaunchDefaults";

        public IcaLaunchDefaultsConfigurationParser()
            : base(DefaultSectionName)
        {
        }

        /// <summary>
        /// Creates the ICA launch default settings.
        /// </summary>
        /// <returns></returns>
        public IcaLaunchDefaultsConfiguration Create()
        {
            var section = GetConfigurationSection();
            var icaLaunchDefaultsConfiguration = new IcaLaunchDefaultsConfiguration();
            if (section != null)
            {
                // An empty client type string never reaches ClientType.fromString and stays null.
                // Any non-empty value is handed to fromString as written.
                icaLaunchDefaultsConfiguration.ClientType = !string.IsNullOrEmpty(section.ClientType) ? ClientType.fromString(section.ClientType) : null;
                // An empty template name is likewise stored as null, so consumers test only for
                // null.
                icaLaunchDefaultsConfiguration.TemplateName = !string.IsNullOrEmpty(section.TemplateName) ? section.TemplateName : null;
            }

            return icaLaunchDefaultsConfiguration;
        }
    }
}
