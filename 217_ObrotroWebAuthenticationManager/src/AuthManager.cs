using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServicesClients.Authentication.MireTor;
using TokenRequestor = Obrotro.DeliveryServices.Security.Messages.RequestToken;
using Obrotro.DeliveryServicesClients.Authentication.AG;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Authentication.TokenManager;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.Web.AuthenticationManager
{
    /// <summary>
    /// Holds one user's sign-in state for the life of their session. Instances are created only
    /// through GetAuthManager so each session keeps a single shared instance.
    /// </summary>
    public class AuthManager
    {
        private const string CTXS_AUTH_MANAGER = "CtxsAuthManager";

        public string UserDisplayName { get; set; }
        public string LogonUsername { get; set; }

        public IAGAuthenticator AgAuthenticator { get; set; }
        public IExplicitAuthenticator AuthClient { get; set; }
        public IMireTorAuthenticator MireTorAuthenticator { get; set; }
        public ObneZoChallenge AuthChallenge { get; set; }
        public IProtocolEnumerator ProtocolEnumerator { get; set; }
        public ITokenManager TokenManager { get; set; }
        /// <summary>
        /// Default lifetime asked for by the two-argument RequestToken overload: eight hours, sent
        /// as "08:00:00".
        /// </summary>
        private TimeSpan _tokenLifeTime = new TimeSpan(8, 0, 0);

        private RequestTokenResponse _primaryToken;

        public RequestTokenResponse PrimaryToken
        {
            get
            {
                return _primaryToken;
            }
            set
            {
                _primaryToken = value;
                // Rebuilt on every assignment, including null or a response without credential
                // update data, so CredentialUpdateInfo always follows the current primary token.
                CredentialUpdateInfo = new CredentialUpdateInformation(_primaryToken as RequestTokenResponseWithCredentialUpdate);
            }
        }
        public CredentialUpdateInformation CredentialUpdateInfo { get; set; }

        public string ChangePasswordUrl { get; set; }

        /// <summary>
        /// Keyed by the exact service URL string, so two spellings of the same address get separate
        /// entries. Only a successful request, SetTestToken, RemoveToken or FlushServiceTokens
        /// changes it.
        /// </summary>
        private readonly Dictionary<string, RequestTokenResponse> _tokenCache = new Dictionary<string, RequestTokenResponse>();

        /// <summary>
        /// Gets the instance of the AuthManager from the Session.
        /// </summary>
        /// <param name="HttpContext">The HttpContext to access the current Session</param>
        /// <returns>The current instance of AuthManager. If one doesn't exist in the Session yet it
        /// is created and stored in the current session before being returned.</returns>
        public static AuthManager GetAuthManager(System.Web.HttpContextBase HttpContext)
        {
            // Check and store are not atomic, so two concurrent first requests in one session can
            // each create an instance and the later store wins.
            if (HttpContext.Session[CTXS_AUTH_MANAGER] == null)
            {
                AuthManager authMgr = new AuthManager();
                HttpContext.Session[CTXS_AUTH_MANAGER] = authMgr;
            }

            return (AuthManager) HttpContext.Session[CTXS_AUTH_MANAGER];
        }

        /// <summary>
        /// Request a security token for the user for use accessing the input URL.
        /// </summary>
        /// <param name="serviceUrl">The URL of the resource that will be accessed.</param>
        /// <returns>The security token information for this user.</returns>
        public RequestTokenResponse GetToken(string serviceUrl)
        {
            RequestTokenResponse tokenResponse;
            // A missing URL gives null rather than an exception. A null URL throws from the
            // dictionary.
            _tokenCache.TryGetValue(serviceUrl, out tokenResponse);
            return tokenResponse;
        }

        /// <summary>
        /// Removes all tokens and authentication state from this user's session. On next request, the user will be re-authenticated with
        /// a new token.
        /// </summary>
        public void FlushServiceTokens()
        {
            // Clears only the per-service cache. PrimaryToken and AuthChallenge are left as they
            // are.
            if (_tokenCache != null)
                _tokenCache.Clear();
        }

        /// <summary>
        /// Convenience function to get the actual token string from the token response object.
        /// </summary>
        /// <param name="serviceUrl">The URL of the resource that will be accessed.</param>
        /// <returns>The current token or null if there is no token for that URL.</returns>
        public string GetTokenString(string serviceUrl)
        {
            RequestTokenResponse asResponse = GetToken(serviceUrl);

            if (asResponse == null)
                return null;

            return asResponse.Token;
        }

        /// <summary>
        /// Request a token for the given URL with the default lifetime
        /// </summary>
        public RequestTokenResponse RequestToken(string serviceUrl, out ObneZoChallenge authChallenge)
        {
            return RequestToken(serviceUrl, TokenLifeTime, out authChallenge);
        }

        public TimeSpan TokenLifeTime {
            get { return _tokenLifeTime; }
            set { _tokenLifeTime = value; }
        }

        /// <summary>
        /// Request a security token for the user for use accessing the input URL.
        /// </summary>
        /// <param name="serviceUrl">The URL of the resource that will be accessed.</param>
        /// <param name="authChallenge">If a challenge came back from this request, return it in this out paramater.</param>
        /// <returns>The security token information for this user.</returns>
        public virtual RequestTokenResponse RequestToken(string serviceUrl, TimeSpan lifeTime, out ObneZoChallenge authChallenge)
        {
            // Realm from the stored challenge becomes the ServiceId of the request, so a challenge
            // must have been set before any token request.
            if (AuthChallenge == null)
                throw new NullReferenceException("authMgr.AuthChallenge");

            // The primary token is what the token service exchanges for a service token, so an
            // empty one is rejected as well as a null one.
            if (PrimaryToken == null || string.IsNullOrEmpty(PrimaryToken.Token))
                throw new NullReferenceException("authMgr.PrimaryToken");

            if (string.IsNullOrEmpty(serviceUrl))
                throw new NullReferenceException("authMgr.url");

            // Stays null unless the token service answers with an authentication challenge.
            authChallenge = null;

            RequestTokenResponse tokenResp = null;

            try
            {
                tokenResp = TokenManager.RequestToken(new TokenRequestor()
                                                {
                                                    RequestedLifetime = lifeTime.ToString(),
                                                    RequestTokenTemplate = "",
                                                    ServiceId = AuthChallenge.Realm,
                                                    ServiceUrl = serviceUrl
                                                }, 
                                                PrimaryToken.Token);
                
                // Cached only after the call returns, so a failed request leaves any earlier token
                // for this URL in place.
                _tokenCache[serviceUrl] = tokenResp;
            }
            catch (Exception ex)
            {
                // Non-web exceptions become null here and are rethrown by the else branch below.
                WebException wEx = ex as WebException;

                if (ObneZoChallenge.IsObneZoChallenge(wEx))
                {
                    // On a challenge no exception escapes: the method returns null and the caller
                    // reads the challenge from the out parameter.
                    ObneZoChallenge challenge = ObneZoChallenge.Parse(wEx, new Uri(serviceUrl));
                    authChallenge = challenge;
                }
                else
                {
                    // Rethrows with the original stack for any failure that is not an
                    // authentication challenge.
                    throw;
                }
            }

            return tokenResp;
        }

        /// <summary>
        /// Removes a token from the service tokens cache.
        /// </summary>
        /// <param name="serviceUrl">The URL of the resource for which the token has to be removed.</param>
        public void RemoveToken(string serviceUrl)
        {
            _tokenCache.Remove(serviceUrl);
        }

        /// <summary>
        /// Sets the test token for URL. This is useful to populate a token in the token cache
        /// </summary>
        /// <param name="serviceUrl">The service URL.</param>
        /// <param name="token">The token.</param>
        public void SetTestToken(string serviceUrl, string token)
        {
            // Builds a response holding only the token string, bypassing the token service and the
            // challenge checks.
            RequestTokenResponse tokenResp = new RequestTokenResponse() {Token = token};
            _tokenCache[serviceUrl] = tokenResp;
        }
    }
}
