using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.Route
{
    /// <summary>
    /// Holds the values read from the routing section; RoutingSectionParser fills it, with
    /// ServiceName never null and Endpoints free of duplicate ids.
    /// </summary>
    public class RoutingConfiguration
    {
        /// <summary>
        /// Specifies the name of the service
        /// </summary>
        public string ServiceName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the server host base url.
        /// </summary>
        public string HostBaseUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets endpoints collection
        /// </summary>
        public List<EndpointRoute> Endpoints
        {
            get;
            set;
        }
    }
}
