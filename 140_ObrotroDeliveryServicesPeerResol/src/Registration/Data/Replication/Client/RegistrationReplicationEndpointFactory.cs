/*
 * Creates IRegistrationReplication clients for replication endpoints. Each client is a
 * RegistrationReplicationProxyWrapper bound to one endpoint description; the factory itself keeps
 * no state.
 */
using System;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client
{
    //
    // Client side proxy for calls to outgoing clients over TCP
    //
    public class RegistrationReplicationEndpointFactory : IReplicationEndpointFactory
    {
        public RegistrationReplicationEndpointFactory()
        {
        }

        /// <summary>
        /// A new wrapper comes back on every call; wrappers are not cached per endpoint.
        /// </summary>
        public IRegistrationReplication CreateInstance(IClientEndpoint clientEndpoint)
        {
            if (clientEndpoint == null)
            {
                throw new ArgumentNullException("clientEndpoint");
            }

            // The wrapper opens its own proxy per operation, so nothing is connected at this
            // point.
            return new RegistrationReplicationProxyWrapper(clientEndpoint);
        }
    }
}
