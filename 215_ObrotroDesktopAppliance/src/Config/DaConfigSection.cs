using System.Configuration;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;

namespace Obrotro.DesktopAppliance.Config
{
    /// <summary>
    /// The desktop appliance section (obrotro.deliveryservices/desktopAppliance) of the site's
    /// web.config. Discovery fills in the endpoints and the resources url at run time.
    /// </summary>
    public class DaConfigSection : ConfigurationSection
    {
        private const string AuthenticationElement = "authentication";
        private const string CommunicationElement = "communication";
        private const string DiscoveryServiceElement = "discoveryService";
        private const string ResourcesEndpointsElement = "resourcesEndpoints";
        private const string ResourcesElement = "resources";

        private Endpoints _resourcesEndpoints;

        [ConfigurationProperty(AuthenticationElement, IsRequired = true)]
        public AuthenticationElement Authentication
        {
            get { return (AuthenticationElement)base[AuthenticationElement]; }
        }

        [ConfigurationProperty(CommunicationElement, IsRequired = true)]
        public Communication Communication
        {
            get { return (Communication)base[CommunicationElement]; }
        }

        [ConfigurationProperty(DiscoveryServiceElement, IsRequired = false)]
        public DiscoveryService Discovery
        {
            get { return (DiscoveryService)base[DiscoveryServiceElement]; }
        }

        /// <summary>
        /// The endpoints document of the store; read from the file or set by discovery, in memory only.
        /// </summary>
        [ConfigurationProperty(ResourcesEndpointsElement, IsRequired = false)]
        public Endpoints ResourcesEndpoints
        {
            get { return _resourcesEndpoints ?? (_resourcesEndpoints = (Endpoints)base[ResourcesEndpointsElement]); }
            set { _resourcesEndpoints = value; }
        }

        [ConfigurationProperty(ResourcesElement, IsRequired = true)]
        public ResourcesElement Resources
        {
            get { return (ResourcesElement)base[ResourcesElement]; }
        }

        /// <summary>
        /// Set once discovery has filled in the endpoints.
        /// </summary>
        public bool EndpointsInitialized { get; set; }
    }
}
