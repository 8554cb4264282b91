/*
 * Retrieves an endpoints listing from a service URL and returns it as an EndpointsDto. The request
 * handler fetches the raw response, then its Contents are deserialized from XML. The parameterless
 * constructor uses the HTTP handler; the other accepts any implementation.
 */
using System;
using Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Endpoints
{
    public class EndpointsClient
    {
        IEndpointsRequestHandler RequestHandler { get; set; }

        public EndpointsClient()
        {
            RequestHandler = new EndpointsHttpRequestHandler();
        }

        public EndpointsClient(IEndpointsRequestHandler customHandler)
        {
            // Stored as given; List calls it without a check, so it must be non-null by then.
            this.RequestHandler = customHandler;
        }

        public Obrotro.DeliveryServices.Mvc.Contract.EndpointsDto List(String serviceUrl)
        {
            WebResponseWrapper webResponse = RequestHandler.List(serviceUrl);
            Obrotro.DeliveryServices.Mvc.Contract.EndpointsDto endpointsDto = Serialization.DeserializeXml<Obrotro.DeliveryServices.Mvc.Contract.EndpointsDto>(webResponse.Contents);
            return endpointsDto;
        }        
    }
}
