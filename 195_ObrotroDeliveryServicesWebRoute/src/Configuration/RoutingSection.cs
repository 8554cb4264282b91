/*
 * Declares the routing section, which inherits the routeTable property from RouteSection and adds
 * the hostBaseUrl and serviceName attributes and an endpoints collection. ExternalEndpointsHelper
 * turns that collection into EndpointRoute values, while RouteTableHelper finds the section's
 * route table among every section's properties.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// The web application's routing section: its routes, the base url and name of the service,
    /// and the endpoints it publishes beside its own routes.
    /// </summary>
    public class RoutingSection : RouteSection
    {
        public const string DefaultSectionName = "obrotro.deliveryservices/routing";
        private const string HostBaseUrlAttribute = "hostBaseUrl";
        private const string ServiceNameAttribute = "serviceName";
        private const string EndpointsAttribute = "endpoints";

        [ConfigurationProperty(HostBaseUrlAttribute, IsRequired = false)]
        public string HostBaseUrl
        {
            get { return (string)this[HostBaseUrlAttribute]; }
            set { this[HostBaseUrlAttribute] = value; }
        }

        [ConfigurationProperty(ServiceNameAttribute, IsRequired = false)]
        public string ServiceName
        {
            get { return (string)this[ServiceNameAttribute]; }
            set { this[ServiceNameAttribute] = value; }
        }

        /// <summary>
        /// Endpoints is a nested element, so the configuration system gives an empty collection
        /// when the file has no endpoints element. That lets ExternalEndpointsHelper enumerate it
        /// without a null check.
        /// </summary>
        [ConfigurationProperty(EndpointsAttribute, IsRequired = false)]
        public EndpointElementCollection Endpoints
        {
            get { return (EndpointElementCollection)this[EndpointsAttribute]; }
            set { this[EndpointsAttribute] = value; }
        }
    }
}
