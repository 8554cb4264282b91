/*
 * Signals that none of the discovery, store endpoints or resources service URLs are configured.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class DiscoveryServiceUrlNotDefinedException : Exception
    {
        public DiscoveryServiceUrlNotDefinedException()
            : base("There was no Discovery Service defined in Web.config")
        {
        }
    }
}
