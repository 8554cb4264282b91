/*
 * Sends a form-encoded POST to an authentication endpoint and returns the raw HTTP response.
 * FormatPostBody URL-encodes the caller's dictionary into the body. The caller's CookieContainer
 * is read for trace logging and then attached to the request. Cookies set earlier in the flow are
 * therefore sent, and cookies from this response land in the same container.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public static class AuthenticationHttpHelper
    {
        private const String ACCEPTLANGUAGE = "Accept-Language";

        private const string WWWFormMimeType = "application/x-www-form-urlencoded";

        public static HttpWebResponse SendAuthenticationRequest(string url, IDictionary<string, string> parameters, string acceptLanguages, CookieContainer cookies)
        {
            // ensure non-null parameters
            IDictionary<string, string> parameterDictionary = parameters ?? new Dictionary<string, string>();

            // format the dictionary to a name-value string for HTTP POST
            string postBody = FormatPostBody(parameterDictionary);

            HttpWebRequest webReq = ProxyingWebRequest.Create(url);

            // setup general request details
            webReq.Method = "POST";
            webReq.ContentType = WWWFormMimeType;

            // accept a token response, plain xml or a forms protocol message
            webReq.Accept = string.Format("{0}, {1}, {2}", "application/vnd.obrotro.requesttokenresponse+xml", "text/xml", FormsElements.FormsProtocolContentType);

            // Redirects are not followed, so a redirect status reaches the caller instead of being
            // chased to another URL.
            webReq.AllowAutoRedirect = false;

            if (acceptLanguages != null)
            {
                webReq.Headers.Add(ACCEPTLANGUAGE, acceptLanguages);
            }

            // Add the cookies we received from the initial service response to the request
            Trace.WriteLine("SendAuthenticateRequest: request cookies for " + url + ":");
            // Only cookie names are traced, never values. The container is read here before it is
            // attached, so it must not be null.
            CookieCollection receivedCookies = cookies.GetCookies(new Uri(url));

            for (int i = 0; i < receivedCookies.Count; i += 1)
            {
                Trace.WriteLine(i + ": name=" + receivedCookies[i].Name);
            }

            webReq.CookieContainer = cookies;

            // The method was just set to POST, so the encoded body is always written; an empty or
            // null dictionary gives a zero-length body.
            if (webReq.Method == "POST")
            {
                byte[] data = Encoding.UTF8.GetBytes(postBody);

                // The request stream is closed before the response is requested, which ends the
                // upload.
                Stream adRequestStream = webReq.GetRequestStream();
                adRequestStream.Write(data, 0, data.Length);
                adRequestStream.Close();
            }

            // make the request, and determine the authentication mimetype
            HttpWebResponse response = HttpHelpers.ReceiveResponse(webReq);

            return response;
        }

        /// <summary>
        /// Joins URL-encoded key=value pairs with '&amp;' in the dictionary's enumeration order.
        /// For example, username "a b" and password "x&amp;y" give
        /// "username=a+b&amp;password=x%26y". An empty dictionary gives an empty string.
        /// </summary>
        private static string FormatPostBody(IDictionary<string, string> postParams)
        {
            StringBuilder postData = new StringBuilder();

            foreach (KeyValuePair<string, string> pair in postParams)
            {
                if (postData.Length > 0)
                {
                    postData.Append("&");
                }

                postData.Append(HttpUtility.UrlEncode(pair.Key));
                postData.Append("=");
                postData.Append(HttpUtility.UrlEncode(pair.Value));
            }

            return postData.ToString();
        }
    }
}
