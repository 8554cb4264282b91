/*
 * Builds a DiscoveryConfiguration from the application configuration. It reads the discovery
 * section from the configured or default path and parses the optional service-record XML into a
 * service list. It then combines that list with the store and auth endpoints into one Discovery.
 * If no matching section exists, the result has a null Discovery.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

    public class DiscoveryConfigurationParser
    {
        private const string DefaultDiscoverySectionPath = "obrotro.deliveryservices/discovery";

        public string DiscoverySectionPath { get; set; }

        public DiscoveryConfiguration Create()
        {
            var discoveryConfiguration = new DiscoveryConfiguration();

            // Only a null path falls back to the default. An empty string is passed through
            // unchanged.
            var discoverySectionConfig = GetConfigurationSection<DiscoverySection>(DiscoverySectionPath ?? DefaultDiscoverySectionPath);
            if(discoverySectionConfig != null)
            {
                var services = new List<serviceListType>();
                var serviceRecord = discoverySectionConfig.ServiceRecord;
                // A missing or empty ServiceRecord yields an empty Service array, not null, so
                // Services always has at least an empty list.
                if (!string.IsNullOrEmpty(serviceRecord))
                {
                    services.Add(XmlParser<serviceListType>.Parse(serviceRecord));
                }

                var discovery = new Discovery
                {
                    Endpoint = discoverySectionConfig.StoreEndpoint,
                    AuthEndpoint = discoverySectionConfig.AuthEndpoint,
                    Services = new servicesType {Service = services.ToArray()}
                };

                discoveryConfiguration.Discovery = discovery;
            }

            return discoveryConfiguration;
        }

        /// <summary>
        /// Because of the "as" cast, a section of a different type yields null, as a missing one
        /// does.
        /// </summary>
        private static T GetConfigurationSection<T>(string sectionName) where T : class
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            return section as T;
        }
    }
}
