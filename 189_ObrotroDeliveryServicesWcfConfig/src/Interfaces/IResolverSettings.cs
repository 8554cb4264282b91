/*
 * Pairs a WCF PeerResolverMode with a client endpoint description.
 */
using System.ServiceModel.PeerResolvers;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public interface IResolverSettings
    {
        PeerResolverMode Mode { get; }

        IClientEndpoint ClientEndpoint { get; }        
    }
}
