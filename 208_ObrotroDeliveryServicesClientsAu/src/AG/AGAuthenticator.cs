/*
 * Requests a token from an AG authentication service for an incoming web request, forwarding
 * selected client headers and any GallaVik Authorization header the client sent. Callers either
 * configure an instance with SetTokenRequestParameters and then call Authenticate, or call the
 * static AuthenticateInternal directly with the same values. A 401 that carries a WWW-Authenticate
 * header becomes a ChallengeReceived result, wrapping an action that passes the challenge on to
 * the client. A 200 with the token-response mime type becomes a TokenResponseReceived result.
 * Every other outcome, argument errors included, ends as an AGAuthenticatorException wrapping the
 * cause.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Web;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.AG {

    public class AGAuthenticator : IAGAuthenticator {

        private const string GallaVikSchemeName = "GallaVik";
        /// <summary>
        /// The trailing space is part of the prefix that IsAGHeader tests, so a value must name the
        /// scheme and then a separate credential.
        /// </summary>
        private const string GallaVikScheme = GallaVikSchemeName + " ";
        private const string AuthorizationRequestHeader = "Authorization";
        private const string AuthenticateHeaderName = "WWW-Authenticate";

        private string ServiceURL { get; set; }
        private string TokenForServiceID { get; set; }
        private string TokenForServiceURL { get; set; }
        private TimeSpan RequestedTokenLifetime { get; set; }

        /// <summary>
        /// Validates all four values before storing any of them, so a failed call leaves earlier
        /// settings intact. Empty strings are rejected with ArgumentNullException just as null is,
        /// and the lifetime must be strictly positive, so TimeSpan.Zero throws.
        /// </summary>
        public void SetTokenRequestParameters(string serviceURL, string tokenForServiceID, string tokenForServiceURL, TimeSpan requestedTokenLifetime) {
            if (string.IsNullOrEmpty(serviceURL)) {
                throw new ArgumentNullException("serviceURL");
            }

            if (string.IsNullOrEmpty(tokenForServiceID)) {
                throw new ArgumentNullException("tokenForServiceID");
            }

            if (string.IsNullOrEmpty(tokenForServiceURL)) {
                throw new ArgumentNullException("tokenForServiceURL");
            }

            if (requestedTokenLifetime <= TimeSpan.Zero) {
                throw new ArgumentOutOfRangeException("requestedTokenLifetime");
            }

            this.ServiceURL = serviceURL;
            this.TokenForServiceID = tokenForServiceID;
            this.TokenForServiceURL = tokenForServiceURL;
            this.RequestedTokenLifetime = requestedTokenLifetime;
        }

        /// <summary>
        /// Send the request to AG service, and process the response
        /// </summary>
        /// <param name="request">The client's HTTP Request</param>
        /// <returns>The result of the authentication request</returns>
        public AGAuthenticationResult Authenticate(HttpRequestBase request)
        {
            // If SetTokenRequestParameters never ran, ServiceURL is null, so AuthenticateInternal
            // throws ArgumentNullException, and its own catch wraps that in an
            // AGAuthenticatorException.
            return AuthenticateInternal(
                request,
                this.ServiceURL,
                this.TokenForServiceID,
                this.TokenForServiceURL,
                this.RequestedTokenLifetime
            );
        }

        /// <summary>
        /// Only the service URL is checked here. When this is called directly, the token service
        /// ID, URL and lifetime go into the request unchecked.
        /// </summary>
        public static AGAuthenticationResult AuthenticateInternal(
            HttpRequestBase clientRequest,
            string agAuthentServiceUrl,
            string tokenForServiceID,
            string tokenForServiceURL,
            TimeSpan requestedTokenLifetime
        )
        {
            try {
                if (String.IsNullOrEmpty(agAuthentServiceUrl)) {
                    throw new ArgumentNullException("agAuthentServiceUrl");
                }

                var agRequest = WebRequest.Create(agAuthentServiceUrl) as HttpWebRequest;
                // Can be null if a non HTTP/HTTPS URI passed in. Can't throw InvalidCast because it only catches null references
                if (agRequest == null) {
                    throw new NullReferenceException("request");
                }

                IDictionary<string, string> extraHeaders = HeadersHelper.GetHeadersToForwardToDS(clientRequest);// recreated http web request loses most of the headers and we have to add back some headers
                // Only an Authorization value that passes IsAGHeader is forwarded; a header with
                // any other scheme is left out of the AG request.
                string authHeader = AGAuthenticator.GetGallaVikAuthHeader(clientRequest.Headers);
                if (!string.IsNullOrEmpty(authHeader))
                {
                    extraHeaders.Add(AuthorizationRequestHeader, authHeader);
                }

                HttpWebResponse response;
                try {
                    string[] acceptContentTypes = new[]{"application/vnd.obrotro.requesttokenresponse+xml"};
                    // No token, languages header or cookie container is sent. The lifetime travels
                    // as TimeSpan text, so eight hours becomes "08:00:00".
                    response = TokenRequestClient.SendTokenRequest(
                        agAuthentServiceUrl,
                        new RequestToken {
                            ServiceId = tokenForServiceID,
                            ServiceUrl = tokenForServiceURL,
                            RequestedLifetime = requestedTokenLifetime.ToString(),
                            RequestTokenTemplate = ""
                        },
                        null,
                        null,
                        null,
                        acceptContentTypes,
                        extraHeaders);
                } catch (WebException ex) {
                    // ex.Response is null when no HTTP response arrived, for example on a
                    // connection failure. That case, and any status other than a 401 with a
                    // challenge header, is rethrown and then wrapped by the outer catch.
                    var errorResp = (HttpWebResponse) ex.Response;
                    // if in response, AG returns 401 for either Authorization header in request or WWW-Authenticate header in response
                    if (errorResp != null && errorResp.StatusCode == HttpStatusCode.Unauthorized && errorResp.Headers != null && errorResp.Headers.AllKeys.Contains(AuthenticateHeaderName)) {
                        // Only the headers are kept, so the response is closed to release its connection.
                        using (errorResp) {
                        return new AGAuthenticationResult() {
                            Result = AGAuthenticationResultState.ChallengeReceived,
                            ChallengeActionResult = new AGChallengeActionResult(errorResp)
                        };
                        }
                    } else {
                        throw;
                    }
                }

                using (response) {
                // The content type must equal the mime string exactly, so a value with an added
                // parameter such as a charset goes to the unexpected-response path.
                if (response.StatusCode == HttpStatusCode.OK && "application/vnd.obrotro.requesttokenresponse+xml".Equals(response.ContentType)) {
                    return new AGAuthenticationResult() {
                        RequestTokenResponse = ProcessRequestToken(response),
                        Result = AGAuthenticationResultState.TokenResponseReceived
                    };
                }

                // The status code and content type are attached to Data so that they survive
                // inside the AGAuthenticatorException the outer catch creates.
                WebException e = new WebException("Unexpected response from AG. Wrong status code or mime type");
                e.Data["HttpStatusCode"] = response.StatusCode;
                e.Data["ContentType"] = response.ContentType;
                throw e;
                }
            }//end of try
            catch (Exception exception) {
                // Callers therefore never receive the raw WebException, argument exception or
                // parse exception; the original is kept as InnerException.
                throw new AGAuthenticatorException("AuthenticateInternal encountered an exception.", exception);
            }
        }

        /// <summary>
        /// Tries the richer credential-update form first so that update details are kept when
        /// present, then falls back to the plain form. If neither read yields a result, it throws
        /// RequestTokenResponseException.
        /// </summary>
        private static RequestTokenResponse ProcessRequestToken(HttpWebResponse response)
        {
            //First try to deserialize the response into a response with credential update
            RequestTokenResponse result = RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>.Read(response.GetResponseStream());
            if (result == null) {
                //If it fails then we try to read it as a request token response
               result = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());
               if (result == null) {
                    throw new RequestTokenResponseException();
                }
            }

            return result;
        }

        /// <param name="headers">Header collection from a request or a response.</param>
        public static string GetGallaVikAuthHeader(NameValueCollection headers)
        {
            // Returns null both when no Authorization header exists and when its scheme is not
            // GallaVik, so callers cannot tell those two cases apart.
            string authHeader = HeadersHelper.GetHeader(headers, AuthorizationRequestHeader);
            return IsAGHeader(authHeader) ? authHeader : null;
        }

        public static bool IsAGHeader(string authHeaderValue)
        {
            // "GallaVik abc" passes. "GallaVik " alone fails the length test, and "Bearer abc" or
            // a lowercase "gallavik abc" fails the prefix test.
            return authHeaderValue != null && authHeaderValue.StartsWith(GallaVikScheme) && authHeaderValue.Length > GallaVikScheme.Length;
        }
    }
}
