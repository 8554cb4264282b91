using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces
{
    /// <summary>
    /// Factory class used to create WCF service channels for the <see cref="IRegistrationReplication"/> service contract
    /// </summary>
    public interface IReplicationEndpointFactory
    {
        /// <summary>
        /// Gets the service proxy
        /// </summary>
        /// <param name="clientEndpoint">The client endpoint.</param>
        IRegistrationReplication CreateInstance(IClientEndpoint clientEndpoint);
    }
}
