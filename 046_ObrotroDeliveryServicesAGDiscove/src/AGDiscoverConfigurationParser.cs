/*
 * Builds the discovery settings from the routing configuration's host base URL, which must be
 * assigned before Create is called.
 */
using System;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.AGDiscover.Web
{
    public class AGDiscoverConfigurationParser
    {
        public string DiscoverySectionPath { get; set; }

        public RoutingConfiguration RoutingConfiguration { get; set; }

        public AGDiscoverConfiguration Create()
        {
            var config = new AGDiscoverConfiguration
            {
                DiscoverUrl = CanonicaliseHostBaseUrl(RoutingConfiguration.HostBaseUrl),
            };
            return config;
        }

        static string CanonicaliseHostBaseUrl(string rawHostBaseUrl)
        {
            var url = (rawHostBaseUrl ?? "").TrimEnd('/');
            return url;
        }
    }
}
