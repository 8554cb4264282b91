/*
 * Keeps one DaSessionState per ASP.NET session: the first GetDaSessionState call builds it and
 * stores it in the session under a fixed key, and later requests get that same object back. The
 * constructor takes the request's AuthManager and fills in its token manager, protocol enumerator
 * and explicit authenticator from the service locator's factories when they are unset. It then
 * creates the resources client and enumerator. The resources url is read from configuration on
 * each access and the icon cache from application state, so the session object holds neither.
 */
using System.Collections.Generic;
using System.Web;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.IconCache;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Authentication.TokenManager;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.DesktopAppliance.Helpers;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Web.Helpers;

namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// The appliance's state in the user's ASP.NET session: the authentication manager with its
    /// clients, the desktops found, the one chosen and how its launch stands.
    /// </summary>
    public class DaSessionState
    {
        /// <summary>
        /// Session key the state object is stored under; GetDaSessionState reads and writes only
        /// this key.
        /// </summary>
        private const string CTXS_DA_SESSION_STATE = "CtxsDaSessionState";

        /// <summary>
        /// Application-state key of the icon cache; IconCache reads it on each access and never
        /// sets it.
        /// </summary>
        private const string CTXS_ICON_CACHE = "CTXS_ICON_CACHE";

        public DaSessionState(HttpContextBase httpContext)
        {
            AuthManager = AuthManager.GetAuthManager(httpContext);
            // Each client is created only when the shared AuthManager lacks it, so clients already
            // set on it are kept, not replaced.
            if (AuthManager.TokenManager == null)
            {
                AuthManager.TokenManager = ServiceLocation.GetInstanceOrDefault<ITokenManagerFactory>().CreateInstance();
            }
            if (AuthManager.ProtocolEnumerator == null)
            {
                AuthManager.ProtocolEnumerator = ServiceLocation.GetInstanceOrDefault<IProtocolEnumeratorFactory>().CreateInstance();
            }
            if (AuthManager.AuthClient == null)
            {
                AuthManager.AuthClient = ServiceLocation.GetInstanceOrDefault<IExplicitAuthenticatorFactory>().CreateInstance();
            }
            ResourcesClient = new ResourcesClient();
            // Gets this object, so the enumerator is tied to the same session state.
            ResourcesEnumerator = new ResourcesEnumerator(this);
            // Starts empty; ResourcesCache and IconIdToUrlCache are not set here and stay null
            // until assigned.
            IcaFileCache = new Dictionary<string, IcaFileCacheEntry>();
            LaunchStatus = LaunchStatusCode.None;
        }

        public AuthManager AuthManager { get; private set; }

        public ResourcesClient ResourcesClient { get; private set; }

        public ResourcesEnumerator ResourcesEnumerator { get; private set; }

        /// <summary>
        /// The resources service's url, as discovery found it.
        /// </summary>
        public string ResourcesServiceUrl
        {
            // Read from configuration on every get, not kept in the session.
            get { return ConfigLoader.Configuration.GetConfiguration().Resources.Url; }
        }

        /// <summary>
        /// The icon cache the application put in its state at start.
        /// </summary>
        public IIconCache IconCache
        {
            get { return (IIconCache)HttpContextBaseUtilities.Current.Application[CTXS_ICON_CACHE]; }
        }

        public Dictionary<string, InternalResourceData> ResourcesCache { get; set; }

        public Dictionary<string, string> IconIdToUrlCache { get; set; }

        public Dictionary<string, IcaFileCacheEntry> IcaFileCache { get; private set; }

        public ResourceInfo SelectedResource { get; set; }

        public string LauncherUrl { get; set; }

        public LaunchStatusCode LaunchStatus { get; set; }

        public string LaunchErrorKey { get; set; }

        public int PollIntervalSeconds { get; set; }

        public bool RestartSuggested { get; set; }

        /// <summary>
        /// The session's state, created on first use.
        /// </summary>
        public static DaSessionState GetDaSessionState(HttpContextBase httpContext)
        {
            // The first call in a session builds the state; later calls get the stored object, so
            // its caches last as long as the session.
            if (httpContext.Session[CTXS_DA_SESSION_STATE] == null)
            {
                httpContext.Session[CTXS_DA_SESSION_STATE] = new DaSessionState(httpContext);
            }

            return (DaSessionState)httpContext.Session[CTXS_DA_SESSION_STATE];
        }
    }
}
