using System;
using System.Diagnostics;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.DeliveryServicesProxy;
using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.StoreProxy.Attributes;
using Obrotro.Web.StoreProxy.Logging;
using Obrotro.Web.StoreProxy.Models;

namespace Obrotro.Web.StoreProxy.Controllers
{
    /// <summary>
    /// Base Controller operations
    /// </summary>
    [StoreProxyStateConsumer(Order=6)]
        [AuthManagerConsumer(Order = 5)]
        [CsrfToken(Order = 1)]
        [AuthCookieAttribute(Order=2)]
        [OutputCache(CacheProfile = "NoCache", Order = 7)]
    [IsUsingHttps]
    [ServiceToken(Order = 4)]
        [DiscoveryComplete(Order = 3)]
    public class StoreBaseController : Controller, IAuthManagerConsumer, IStoreProxyStateConsumer, IServiceTokenProvider
    {
        #region Constants

        protected const string DEVICEID_COOKIE = "CtxsDeviceId";
        protected const string TOKEN_EXPIRED = "expired";
        protected const string LAUNCHER = "WI";
        #endregion Constants

        #region IStoreProxyStateConsumer Implementation

        /// <summary>
        /// Access to StoreProxyState
        /// </summary>
        public StoreProxyState StoreProxyState { get; set; }

        #endregion

        #region Common Properties

        /// <summary>
        /// Falls back to "noclientname" when the device id cookie is absent, so ClientName and
        /// DeviceId are never null in session requests.
        /// </summary>
        protected string DeviceId
        {
            get
            {
                return Request.Cookies[DEVICEID_COOKIE] == null
                    ? "noclientname"
                    : Request.Cookies[DEVICEID_COOKIE].Value;
            }
        }

        protected ServerSettings ServerSettings
        {
            get { return ConfigLoader.Configuration.GetServerSettings(); }
        }

        public string ResourcesServiceUrl
        {
            get { return ConfigLoader.Configuration.GetServerSettings().ResourcesService.Url; }

        }


        public AuthManager AuthManager { get; set; }

        #endregion

        #region Token Handling

        /// <summary>
        /// Exactly one outcome is set on success: a valid token, or a challenge (possibly null if
        /// the service gave none). Any exception is logged and both outputs stay null.
        /// </summary>
        [NonAction]
        public void GetServiceTokenOrChallenge(out RequestTokenResponse token, out ObneZoChallenge challenge)
        {
            token = null;
            challenge = null;
            
            try
            {
                StoreTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetServiceTokenOrChallenge: called.");

                var authManager = AuthManager.GetAuthManager(this.HttpContext);
                var smallToken = authManager.GetToken(ResourcesServiceUrl);
                var resourcesProxyState = StoreProxyState.GetResourcesProxyState(this.HttpContext);
        
                // An invalid token is dropped from the auth manager so that the next call does not
                // find it again, and the code falls through to the challenge path.
                if (smallToken != null)
                {
                    if (smallToken.IsValid)
                    {
                        token = smallToken;
                        StoreTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetServiceTokenOrChallenge: got token.");
                        return;
                    }
                    else
                    {
                        authManager.RemoveToken(ResourcesServiceUrl);
                    }
                }

                // A challenge already held in the proxy state is reused, so the resources service
                // is only asked once per state until it is cleared.
                challenge = resourcesProxyState.AuthChallenge;
                if (challenge == null)
                {
                    // This is used to run the challenge/response process to get back an auth challenge that 
                    // the ResourcesService can provide. This controllers current request might not be 
                    // able to deal with the challenge response process (if its just loading a page).
                    // For that reason it gets the AuthChallenge and holds it in the session for the AuthManager
                    // to deal with later. 
                    var client = new ResourcesClient();
                    var url = ConfigLoader.Configuration.GetServerSettings().ResourcesService.Url;
                    // Calling with no token is expected to be refused, and the refusal carries the
                    // challenge stored below.
                    var getRet = client.GetResources(url, null, null);
                    resourcesProxyState.AuthChallenge = getRet.Challenge;
                    challenge = resourcesProxyState.AuthChallenge;
                }
                StoreTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetServiceTokenOrChallenge: got challenge.");

            }
            catch (Exception e)
            {
                Logger.LogFailureToGetTokenOrChallenge(e, HttpContext.Request.Url);
            }
        }

        #endregion

        #region Common Session Methods

        protected string SessionId
        {
            get
            {
                // Empty string rather than null so that the trace messages that prefix it never
                // show a null.
                return ((HttpContext.Session != null) && (HttpContext.Session.SessionID != null)) 
                    ? HttpContext.Session.SessionID
                    : "";
            }
        }

        /// <summary>
        /// Sets newToken only when an expired-token challenge is resolved here; otherwise
        /// wrChallenge is set for the caller to return. Exactly one of the two ends up non-null.
        /// </summary>
        protected void ProcessAuthChallenge(ObneZoChallenge challenge, out string newToken, out WebReceiverChallenge wrChallenge)
        {
            newToken = null;
            wrChallenge = null;

            // The current token was just refused, so it is removed before any new one is
            // requested.
            AuthManager.RemoveToken(ResourcesServiceUrl);

            // Normal behaviour if the AuthManager cant resolve the challenge, is for it to return it to the client
            // (via WebReceiverChallenge), which Web Receiver will then perform the challenge/response against the RS
            // session serialized in the state, and then start the request over (using the regular request headers
            // to send the session cookie as well as the new RT).
            // In this case the store proxy is doing the challenge/response itself, so we're skipping back to WR manually
            // with the same request cookies. This works because the session cookie still exists on the client, which is
            // necessary for the RS challenge/response to work.
            AuthManager.AuthChallenge = challenge;
            StoreProxyState.AuthChallenge = challenge;
            // Only an expired token is retried in-process; every other reason is returned to the
            // client as a plain WebReceiverChallenge.
            if (challenge.Reason != TOKEN_EXPIRED)
            {
                wrChallenge = new WebReceiverChallenge();
            }
            else
            {
                // This is used to run the challenge/response process to resolve an AuthChallenge from the service.
                // The Controller will then continue processing the current http request (assisted by the generated token).
                ObneZoChallenge resultingChallenge;
                var resultingToken = AuthManager.RequestToken(ResourcesServiceUrl, out resultingChallenge);
                if (resultingChallenge == null)
                {
                    newToken = resultingToken.Token;
                }
                else
                {
                    // If the new token request is itself challenged, an expired reason maps to
                    // TknExp and anything else to Http.
                    WebReceiverChallengeType challType = resultingChallenge.Reason == TOKEN_EXPIRED
                                                             ? WebReceiverChallengeType.TknExp
                                                             : WebReceiverChallengeType.Http;

                    wrChallenge = new WebReceiverChallenge
                    {
                        ChallengeType = challType
                    };
                }
            }
        }
        #endregion

        private static readonly TraceSource StoreTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Store");
        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(StoreTraceSource);
    }
}
