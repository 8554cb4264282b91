/*
 * Abstracts fetching a discovery document so DiscoveryClient can use a substitute transport.
 */
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Discovery.RequestHandler
{
    public interface IDiscoveryRequestHandler
    {
        WebResponseWrapper GetDocument(string url);
    }
}
