/*
 * Abstracts fetching the raw endpoints response from a URL, so EndpointsClient can use any
 * transport.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder
{    
    public interface IEndpointsRequestHandler
    {
        WebResponseWrapper List(String url);        
    }
}
