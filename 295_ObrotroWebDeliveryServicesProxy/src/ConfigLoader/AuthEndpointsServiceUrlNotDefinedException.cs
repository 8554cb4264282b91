/*
 * Signals that no authentication endpoints service URL was configured or supplied by the discovery
 * document.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class AuthEndpointsServiceUrlNotDefinedException : Exception
    {
        public AuthEndpointsServiceUrlNotDefinedException()
            : base("There was no authentication endpoints service definted.")
        {
        }
    }
}
