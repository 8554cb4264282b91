/*
 * Posts a serialized RequestToken to a token endpoint and returns the raw response. Accept values,
 * language, cookies, relayed headers and an ObneZo Authorization token are each added only when
 * supplied. ParseResponseForTokenResponse turns a response body into a RequestTokenResponse and
 * throws when the reader yields nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

using Obrotro.DeliveryServicesClients.Utilities;

using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;

namespace Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator
{
    public static class TokenRequestClient
    {
        private const String ACCEPTLANGUAGE = "Accept-Language";

        public static HttpWebResponse SendTokenRequest(string url, RequestToken requestToken, string primaryToken, string languages, CookieContainer cookieContainer, IEnumerable<string> acceptHeaders, IDictionary<string, string> additionalHeaders)
        {
            HttpWebRequest webReq = ProxyingWebRequest.Create(url);

            // setup general request details
            webReq.Method = "POST";
            webReq.ContentType = "application/vnd.obrotro.requesttoken+xml";
            // The choices come back as 300 Multiple Choices, which Mono would try to follow as a
            // redirect; HttpHelpers hands a 300 back as the response.
            webReq.AllowAutoRedirect = false;

            string headers = null;
            if (acceptHeaders != null)
            {
                int numHeaders = acceptHeaders.Count();
                int headerCount = 0;
                foreach(string header in acceptHeaders)
                {
                    headers += header;
                    headerCount++;
                    if (headerCount != numHeaders)
                    {
                        headers += ", ";
                    }
                }
            }
            webReq.Accept = headers ?? "*/*";

            if (!String.IsNullOrEmpty(languages))
            {
                webReq.Headers.Add(ACCEPTLANGUAGE, languages);
            }

            if (cookieContainer != null)
            {
                webReq.CookieContainer = cookieContainer;
            }

            // Relayed headers are copied in enumeration order, with their names and values
            // unchanged.
            if (additionalHeaders != null && additionalHeaders.Count > 0)
            {
                foreach (KeyValuePair<string, string> relayHeader in additionalHeaders)
                {
                    webReq.Headers.Add(relayHeader.Key, relayHeader.Value);
                }
            }

            if (!String.IsNullOrEmpty(primaryToken))
            {
                // A token "abc" gives the header "Authorization: ObneZo abc".
                webReq.Headers.Add(Constants.AUTHORIZATION, string.Format("{0} {1}", Constants.OBNEZO, primaryToken));
            }

            // write out and send the request
            Stream requestStream = webReq.GetRequestStream();
            // The token is written and the stream closed before ReceiveResponse is called, so the
            // body is complete before the response is requested.
            requestToken.Write(requestStream);
            requestStream.Close();
          
            // make the request, and determine the authentication mimetype
            return HttpHelpers.ReceiveResponse(webReq);
        }

        /// <summary>
        /// Reads directly from the response stream, so the body must not have been consumed
        /// already. A null result from the reader becomes a RequestTokenResponseException.
        /// </summary>
        public static RequestTokenResponse ParseResponseForTokenResponse(HttpWebResponse response)
        {
            RequestTokenResponse tokenResponse = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());
            if (tokenResponse == null)
            {
                throw new RequestTokenResponseException();
            }

            return tokenResponse;
        }
    }
}
