/*
 * Binds a server-settings configuration element with five required child elements: authentication,
 * communication, discovery service, resources service and app shortcuts. Each is read and written
 * through the ConfigurationElement indexer under its element name. The remaining properties are
 * plain auto-properties with no configuration binding, so loading the file never fills them and
 * other code must assign them at runtime. EndpointsInitialized starts as false until some caller
 * sets it.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class ServerSettings : ConfigurationElement
    {
        /// <summary>
        /// Each constant is both the XML element name and the indexer key, so renaming one changes
        /// the markup the configuration file must contain.
        /// </summary>
        private const string AuthenticationElement = "authentication";
        private const string CommunicationElement = "communication";
        private const string DiscoveryServiceElement = "discoveryService";
        private const string ResourcesServiceElement = "resourcesService";
        private const string AppShortcutsElement = "appShortcuts";

        /// <summary>
        /// With IsRequired, loading fails with a configuration error when the element is absent,
        /// and the getter casts the stored element to its declared type.
        /// </summary>
        [ConfigurationProperty(AuthenticationElement, IsRequired = true)]
        public Authentication Authentication
        {
            get { return (Authentication)this[AuthenticationElement]; }
            set { this[AuthenticationElement] = value; }
        }

        [ConfigurationProperty(CommunicationElement, IsRequired = true)]
        public Communication Communication
        {
            get { return (Communication)this[CommunicationElement]; }
            set { this[CommunicationElement] = value; }
        }

        [ConfigurationProperty(DiscoveryServiceElement, IsRequired = true)]
        public DiscoveryService DiscoveryService
        {
            get { return (DiscoveryService)this[DiscoveryServiceElement]; }
            set { this[DiscoveryServiceElement] = value; }
        }

        [ConfigurationProperty(ResourcesServiceElement, IsRequired = true)]
        public ResourcesService ResourcesService
        {
            get { return (ResourcesService)this[ResourcesServiceElement]; }
            set { this[ResourcesServiceElement] = value; }
        }

        [ConfigurationProperty(AppShortcutsElement, IsRequired = true)]
        public AppShortcuts AppShortcuts
        {
            get { return (AppShortcuts)this[AppShortcutsElement]; }
            set { this[AppShortcutsElement] = value; }
        }

        /// <summary>
        /// None of the properties from here down carry ConfigurationProperty, so they start as null
        /// and are neither read from nor saved to the configuration file.
        /// </summary>
        public EndpointsService AuthEndpointsService { get; set; }

        public ServiceEndpoint TokenService { get; set; }

        public ServiceEndpoint TokenValidationService { get; set; }

        public EndpointsService StoreEndpointsService { get; set; }

        public SessionsService SessionsService { get; set; }
        
        public string ServiceRecord { get; set; }

        public bool EndpointsInitialized { get; set; }
    }
}
