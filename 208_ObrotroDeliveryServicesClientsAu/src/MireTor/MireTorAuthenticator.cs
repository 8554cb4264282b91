/*
 * Exchanges an existing token for a token for another service by sending a token request
 * authenticated with the earlier token. SetTokenRequestParameters stores the target service and
 * lifetime without checking them, and it must run before Authenticate. A server challenge becomes
 * a ChallengeReceived result with the parsed challenge. Otherwise the response must be a 200 with
 * the exact token-response mime type, and its body is deserialized into the returned result.
 */
using System;
using System.IO;
using System.Net;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    public class MireTorAuthenticator : IMireTorAuthenticator
    {
        private string ServiceUrl { get; set; }
        private string TokenForServiceId { get; set; }
        private string TokenForServiceUrl { get; set; }
        private TimeSpan RequestedTokenLifetime { get; set; }

        #region ITokenRequester Implementation

        /// <summary>
        /// Unlike the AG authenticator, nothing is validated here, so a null or empty URL surfaces
        /// only when Authenticate sends the request.
        /// </summary>
        public void SetTokenRequestParameters(string serviceUrl, string tokenForServiceId, string tokenForServiceUrl, TimeSpan requestedTokenLifetime) {
            this.ServiceUrl = serviceUrl;
            this.TokenForServiceId = tokenForServiceId;
            this.TokenForServiceUrl = tokenForServiceUrl;
            this.RequestedTokenLifetime = requestedTokenLifetime;
        }
        #endregion

        #region ITokenRequester Implementation
        /// <summary>
        /// requestTokenResponse is dereferenced for its token, so passing null throws
        /// NullReferenceException.
        /// </summary>
        public MireTorAuthResult Authenticate(RequestTokenResponse requestTokenResponse) {
            HttpWebResponse response;
            try {
                var acceptContentTypes = new[]{"application/vnd.obrotro.requesttokenresponse+xml"};
                // The earlier token authenticates the request; no languages header, cookies or
                // extra headers are sent. The lifetime travels as TimeSpan text, so one hour is
                // "01:00:00".
                response = TokenRequestClient.SendTokenRequest(this.ServiceUrl,
                                                               new RequestToken {
                                                                                    ServiceId = this.TokenForServiceId,
                                                                                    ServiceUrl = this.TokenForServiceUrl,
                                                                                    RequestedLifetime = this.RequestedTokenLifetime.ToString(),
                                                                                    RequestTokenTemplate = ""
                                                                                },
                                                               requestTokenResponse.Token,
                                                               null, null,
                                                               acceptContentTypes,
                                                               null);
            }//end of try
            catch (WebException ex) {
                // Any WebException that is not a Obrotro challenge, including network failures,
                // propagates unchanged.
                if(ObneZoChallenge.IsObneZoChallenge(ex)) {
                    // Since this is MireTor and we dont have a service query endpoint we give the workspace host as the
                    // URI for optional query processing.
                    return new MireTorAuthResult() {
                        State = MireTorAuthResultState.ChallengeReceived,
                        Challenge = ObneZoChallenge.Parse(ex, new Uri(this.ServiceUrl))
                    };
                } else {
                    throw;
                }
            }

            // An exact comparison, so a 200 whose content type adds a parameter such as a charset
            // throws here, as does any non-200 status. Data records both values.
            if(response.StatusCode != HttpStatusCode.OK || !"application/vnd.obrotro.requesttokenresponse+xml".Equals(response.ContentType)) {
                WebException ex = new WebException("Unexpected response. Wrong status code or mime type");
                ex.Data["HttpStatusCode"] = response.StatusCode;
                ex.Data["ContentType"] = response.ContentType;
                throw ex;
            }

            Stream responseStream = response.GetResponseStream();
            // Checked explicitly so that a missing body fails with a named message rather than
            // inside the reader.
            if(responseStream == null) {
                throw new NullReferenceException("stream from HttpWebResponse.GetResponseStream()");
            }

            // The whole body is read into a string before XML deserialization. Disposing the
            // reader also closes the response stream.
            using(var responseReader = new StreamReader(responseStream)) {
                var result = responseReader.ReadToEnd();
                return new MireTorAuthResult()
                {
                    RequestTokenResponse = Serialization.DeserializeXml<RequestTokenResponse>(result),
                    State = MireTorAuthResultState.TokenResponseReceived
                };
            }
        }
        #endregion
    }
}
