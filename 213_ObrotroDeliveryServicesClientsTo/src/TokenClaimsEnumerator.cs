/*
 * Asks a token validation service over HTTP GET for a token's claims and parses the response body
 * into a Principal. GetClaimsPrinciple checks its arguments, then delegates to
 * GetPrincipleForToken and wraps any other exception from the request in
 * TokenClaimsEnumerationException. GetValidationServiceChallenge calls the URL without a token and
 * expects a WebException that carries a challenge, which it parses. For that method a successful
 * response is an error. Both requests use the GET method and Accept header from
 * CreateValidationRequestParameters.
 */
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServicesClients.Utilities;
using System;


namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public class TokenClaimsEnumerator : ITokenClaimsEnumerator
    {
        public const string CLAIMS_CONTENT_TYPE = "application/vnd.obrotro.claimsidentity+xml";

        public Principal GetClaimsPrinciple(string validationServiceUrl, string validationServiceToken)
        {
            // Empty strings are rejected like null, both with ArgumentNullException, and these are
            // thrown before the try block, so they are never wrapped.
            if (String.IsNullOrEmpty(validationServiceUrl))
            {
                throw new ArgumentNullException("validationServiceUrl");
            }
            if (String.IsNullOrEmpty(validationServiceToken))
            {
                throw new ArgumentNullException("validationServiceToken");
            }

            try
            {
                var principleResponse = GetPrincipleForToken(validationServiceUrl, validationServiceToken);
                return principleResponse;
            }
            catch (TokenClaimsEnumerationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TokenClaimsEnumerationException(ex);
            }
        }


        public ObneZoChallenge GetValidationServiceChallenge(string validationUrl)
        {
            HttpRequestParameters requestParameters;
            try
            {
                requestParameters = CreateValidationRequestParameters();
                // The token is null and the response is discarded, because only the failure path
                // yields a challenge.
                HttpHelpers.ReceiveResponse(validationUrl, null, requestParameters);
            }
            catch (System.Net.WebException exception)
            {
                // Only a WebException recognised as a challenge is parsed, together with the
                // validation URL; any other web error propagates unchanged.
                if (ObneZoChallenge.IsObneZoChallenge(exception))
                {
                    return ObneZoChallenge.Parse(exception, new Uri(validationUrl));
                }
                throw;
            }

            // Reached only when the tokenless request succeeded; the reason goes into Data because
            // this constructor sets no message.
            var tce = new TokenClaimsEnumerationException();
            tce.Data["Reason"] = "The token validation service did not issue a challenge when called without a token. This is unexpected";
            throw tce;
        }

        private static Principal GetPrincipleForToken(string validationUrl, string validationServiceToken)
        {
            var requestParameters = CreateValidationRequestParameters();
            var response = HttpHelpers.ReceiveResponse(validationUrl, validationServiceToken, requestParameters);
            // The response and its stream are both disposed once Principal.Read has consumed the
            // stream.
            using (var webResponse = response.Response)
            using (var responseStream = webResponse.GetResponseStream())
            {
                var principle = Principal.Read(responseStream);
                return principle;
            }
        }

        private static HttpRequestParameters CreateValidationRequestParameters()
        {
            return new HttpRequestParameters
            {
                Accept = CLAIMS_CONTENT_TYPE,
                Method = "GET"
            };
        }
    }
}
