/*
 * Builds a GET request whose Accept header names the vendor endpoints XML media type. It sends the
 * request to the given URL through HttpHelpers and returns the wrapped response unchanged for
 * EndpointsClient to deserialize.
 */
using System;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder
{
    public class EndpointsHttpRequestHandler : IEndpointsRequestHandler
    {        
        public WebResponseWrapper List(String url)
        {            
            String address = url;
            WebResponseWrapper webResponse;
            HttpRequestParameters requestParameters = new HttpRequestParameters();
            requestParameters.Method = "GET";
            requestParameters.Accept = "application/vnd.obrotro.endpoints+xml";
            webResponse = HttpHelpers.ReceiveResponse(address, null, requestParameters);
            return webResponse;
        }
    }
}
