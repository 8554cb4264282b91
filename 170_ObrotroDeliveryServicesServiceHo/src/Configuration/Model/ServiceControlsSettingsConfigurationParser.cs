/*
 * Reads the service controls section at a chosen path, by default
 * obrotro.deliveryservices/serviceControls. Every entry becomes a ServiceControlSettings inside a
 * ServiceControlsSettings list, in collection order. Enabled and Order are copied here, not acted
 * on.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    /// <summary>
    /// Reads the service control settings of the hosting service from its configuration file.
    /// </summary>
    public class ServiceControlsSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/serviceControls";

        private readonly string sectionPath;

        public ServiceControlsSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// A null or empty path falls back to the default path.
        /// </summary>
        public ServiceControlsSettingsConfigurationParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public ServiceControlsSettings CreateServiceControlsSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as ServiceControlsConfigurationSection;
            // A missing section and a section of another type both throw, naming the path and the
            // expected section type.
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format("The section {0} of type {1} is missing.", sectionPath, typeof(ServiceControlsConfigurationSection).FullName));
            }

            // The List constructor consumes the Select, so every entry is converted right away.
            return new ServiceControlsSettings(section.ServiceControls.Entries().Select(element => element.ServiceControlSettings));
        }
    }
}
