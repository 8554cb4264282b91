/*
 * Fetches a discovery document through a pluggable request handler and parses its raw contents
 * into endpoint strings and a service record. The HTTP handler is used unless a custom handler is
 * injected.
 */
using Obrotro.DeliveryServicesClients.Discovery.RequestHandler;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Discovery
{
    public class DiscoveryClient
    {
        private IDiscoveryRequestHandler RequestHandler { get; set; }

        public DiscoveryClient()
        {
            RequestHandler = new DiscoveryHttpRequestHandler();
        }

        public DiscoveryClient(IDiscoveryRequestHandler customRequestHandler)
        {
            RequestHandler = customRequestHandler;
        }

        public DiscoveryDocument GetDocument(string url)
        {
            var wr = RequestHandler.GetDocument(url);
            return DiscoveryDocumentParser.Parse(wr.Contents);
        }
    }
}
