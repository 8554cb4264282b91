using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    /// <summary>
    /// The endpoints that the routes of the configuration publish through their endpointId.
    /// </summary>
    public static class InternalEndpointsHelper
    {
        /// <summary>
        /// Routes without an endpointId are no endpoints; those with an empty one, and those with
        /// capabilities but no endpointId, are left out and counted in the state.
        /// </summary>
        public static IEnumerable<EndpointRoute> GetInternalEndpoints(out InvalidEndpointsState state)
        {
            state = new InvalidEndpointsState();
            var endpoints = new List<EndpointRoute>();

            var routes = RouteTableHelper.GetAllRouteTableElements().SelectMany(routeTable => routeTable.Routes.Entries());
            foreach (var route in routes)
            {
                var capabilities = route.GetCapabilities();
                if (!route.HasEndpointId)
                {
                    if (capabilities.Count > 0)
                    {
                        state.CapabilitiesWithoutEndpointCount++;
                    }
                }
                else if (string.IsNullOrWhiteSpace(route.EndpointId))
                {
                    state.EmptyEndpointCount++;
                }
                else
                {
                    endpoints.Add(new EndpointRoute { Id = route.EndpointId, Url = route.Url, Capabilities = capabilities });
                }
            }

            return endpoints;
        }
    }
}
