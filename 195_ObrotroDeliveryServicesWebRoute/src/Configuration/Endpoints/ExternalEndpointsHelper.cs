using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    /// <summary>
    /// The endpoints that the routing section lists beside the routes, such as those of other
    /// services.
    /// </summary>
    public static class ExternalEndpointsHelper
    {
        public static IEnumerable<EndpointRoute> GetExternalEndpoints(RoutingSection routingSection)
        {
            return routingSection.Endpoints.Entries()
                .Select(endpoint => new EndpointRoute { Id = endpoint.Id, Url = endpoint.Url, Capabilities = endpoint.GetCapabilities() })
                .ToList();
        }
    }
}
