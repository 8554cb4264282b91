/*
 * Talks to a token service over HTTP POST to destroy, request and refresh tokens, and a factory
 * builds the manager. Initialise stores the service URL, and each call first checks its arguments
 * and that URL, throwing InvalidOperationException if the URL is still empty. DestroyToken and
 * RefreshToken build the request themselves, write a serialised message as the body, then read the
 * response; RequestToken hands the work to TokenRequestClient.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.TokenManager
{
    public class TokenManager:ITokenManager
    {
        public string TokenServiceUrl { get; set; }

        /// <summary>
        /// An empty string is also rejected with ArgumentNullException, as in the other argument
        /// checks here; the public setter on TokenServiceUrl does no check at all.
        /// </summary>
        public void Initialise(string tokenServiceUrl)
        {
            if (string.IsNullOrEmpty(tokenServiceUrl))
            {
                throw new ArgumentNullException("tokenServiceUrl");
            }
            TokenServiceUrl = tokenServiceUrl;
        }

        public DestroyTokenResponse DestroyToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("token");
            }
            // TokenServiceUrl is set only by Initialise or the setter, so a call made before
            // either fails here rather than on the network.
            if (string.IsNullOrEmpty(TokenServiceUrl))
            {
                throw new InvalidOperationException("Not Initialzed");
            }
            DestroyToken destroyToken = new DestroyToken { Token = token };
            HttpWebRequest request = ProxyingWebRequest.Create(TokenServiceUrl);
            request.ContentType = "application/vnd.obrotro.destroytoken+xml";
            request.Accept = "application/vnd.obrotro.destroytokenresponse+xml";
            request.Method = "POST";
            // The token being destroyed also authorises its own destruction, sent as "ObneZo
            // <token>".
            request.Headers.Add("Authorization", string.Format("{0} {1}", "ObneZo", token));
            // The body must be written and its stream closed before ReceiveResponse sends the
            // request and reads the reply.
            using (Stream outStream = request.GetRequestStream())
            {
                destroyToken.Write(outStream);
            }
            HttpWebResponse response = HttpHelpers.ReceiveResponse(request);
            // The comparison is exact and case-sensitive, so a type that carries extra parameters,
            // for example a charset, counts as wrong and raises DestroyTokenResponseException.
            if (!"application/vnd.obrotro.destroytokenresponse+xml".Equals(response.ContentType))
            {
                throw new DestroyTokenResponseException();
            }
            DestroyTokenResponse destroyTokenResponse;
            using (Stream inputStream = response.GetResponseStream())
            {
                destroyTokenResponse = DestroyTokenResponse.Read(inputStream);
            }
            return destroyTokenResponse;
        }

        public RequestTokenResponse RequestToken(RequestToken requestToken, string primaryToken)
        {
            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }
            if (string.IsNullOrEmpty(primaryToken))
            {
                throw new ArgumentNullException("primaryToken");
            }
            if (string.IsNullOrEmpty(TokenServiceUrl))
            {
                throw new InvalidOperationException("Not Initialzed");
            }

            // Only the URL, the message and the primary token are passed; the remaining four
            // arguments are null.
            var response = TokenRequestClient.SendTokenRequest(TokenServiceUrl, requestToken, primaryToken, null,
                null, null, null);
            var tokenResponse = TokenRequestClient.ParseResponseForTokenResponse(response);

            return tokenResponse;
        }

        public RequestTokenResponse RefreshToken(RefreshToken refreshToken)
        {
            if (refreshToken == null)
            {
                throw new ArgumentNullException("refreshToken");
            }
            if (string.IsNullOrEmpty(TokenServiceUrl))
            {
                throw new InvalidOperationException("Not Initialzed");
            }

            // Unlike DestroyToken, this adds no Authorization header, so the service receives only
            // what the RefreshToken message carries.
            HttpWebRequest request = ProxyingWebRequest.Create(TokenServiceUrl);
            request.ContentType = "application/vnd.obrotro.refreshtoken+xml";
            request.Accept = "application/vnd.obrotro.requesttokenresponse+xml";
            request.Method = "POST";

            using (Stream outStream = request.GetRequestStream())
            {
                refreshToken.Write(outStream);
            }

            var response = HttpHelpers.ReceiveResponse(request);

            // No content type check is made here; TokenRequestClient parses the response, as it
            // does in RequestToken.
            var tokenResponse = TokenRequestClient.ParseResponseForTokenResponse(response);
            
            return tokenResponse;

        }
    }

    public class TokenManagerFactory : ITokenManagerFactory
    {
        /// <summary>
        /// The new manager has no service URL, so Initialise must be called before any token call.
        /// </summary>
        public ITokenManager CreateInstance()
        {
            return new TokenManager();
        }
    }

    public interface ITokenManager
    {
        void Initialise(string tokenServiceUrl);

        DestroyTokenResponse DestroyToken(string token);

        RequestTokenResponse RequestToken(RequestToken requestToken, string primaryToken);

        RequestTokenResponse RefreshToken(RefreshToken refreshToken);
    }

    public interface ITokenManagerConsumer
    {
        ITokenManager TokenManager { get; set; }
    }

    public interface ITokenManagerFactory
    {
        ITokenManager CreateInstance();
    }
}
