/*
 * Configuration section whose body is the list of serviceControl entries itself, with no wrapping
 * collection element.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    /// <summary>
    /// The section that lists the hosted service controls (obrotro.deliveryservices/serviceControls).
    /// </summary>
    public class ServiceControlsConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// An empty name combined with IsDefaultCollection places the serviceControl entries
        /// directly inside the section element.
        /// </summary>
        private const string ServiceControlsPropertyName = "";

        [ConfigurationProperty(ServiceControlsPropertyName, IsDefaultCollection = true)]
        public ServiceControlElementCollection ServiceControls
        {
            get { return (ServiceControlElementCollection)this[ServiceControlsPropertyName]; }
        }
    }
}
