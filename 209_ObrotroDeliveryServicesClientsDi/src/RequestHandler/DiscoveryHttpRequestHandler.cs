/*
 * Acts as the default discovery handler. It issues a GET that asks for the discovery XML media
 * type and returns whatever HttpHelpers produces for that URL.
 */
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Discovery.RequestHandler
{
    internal class DiscoveryHttpRequestHandler : IDiscoveryRequestHandler
    {
        /// <summary>
        /// Sent as the Accept header so the server can answer in the discovery format.
        /// </summary>
        private const string CONTENT_TYPE = "application/vnd.obrotro.discovery+xml";

        public WebResponseWrapper GetDocument(string url)
        {
            var target = url;
            var httpRequestParameters = new HttpRequestParameters
                                            {
                                                Method = "GET",
                                                Accept = CONTENT_TYPE
                                            };
            return HttpHelpers.ReceiveResponse(target, null, httpRequestParameters, null);
        }
    }
}
