using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.AppController.RequestHandler
{
    public class AppControllerHttpRequestHandler : IAppControllerRequestHandler
    {
        /// <summary>
        /// The same media type is used for both Accept and ContentType, so request and response are
        /// plain text.
        /// </summary>
        private const string CONTENT_TYPE = "text/plain";
        /// <summary>
        /// Request a pre launch through provided url and token.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="token">The token, generated through authentication</param>
        /// <param name="contentUrl">The content url.</param>
        public WebResponseWrapper PreLaunch(string url, string token, string contentUrl)
        {
            var serviceUrl = url;
            var authToken = token;

            var requestParams = new HttpRequestParameters();
            requestParams.Method = "POST";
            requestParams.Accept = CONTENT_TYPE;
            // The charset is added only to ContentType, which describes the body this client
            // sends.
            requestParams.ContentType = CONTENT_TYPE + "; charset=utf-8";
            
            // Builds no request body here; the token and contentUrl are passed to HttpHelpers,
            // which decides how they are sent.
            WebResponseWrapper response = HttpHelpers.ReceiveResponse(serviceUrl, authToken, requestParams, contentUrl);
            return response;

        }
    }
}
