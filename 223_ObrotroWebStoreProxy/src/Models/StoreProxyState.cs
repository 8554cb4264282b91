/*
 * Keeps per-user proxy state in ASP.NET session storage under one fixed key. The state covers the
 * resource, icon URL and ICA file caches, the authentication challenge, a sessions map, ICA logon
 * tickets and the subscription flag. GetResourcesProxyState creates the object the first time a
 * session asks for it, and later calls return whatever the session holds under that key.
 */
using Obrotro.DeliveryServicesClients.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.StoreProxy.Models
{
    public class StoreProxyState
    {
        public Hashtable SessionsMap;

        public ObneZoChallenge AuthChallenge { get; set; }

        public Dictionary<string, InternalResourceData> ResourcesCache { get; set; }

        public Dictionary<string, string> IconIdToUrlCache { get; set; }

        public Dictionary<string, IcaFileCacheEntry> IcaFileCache = new Dictionary<string, IcaFileCacheEntry>();

        public bool SubscriptionsEnabled { get; set; }

        public List<string> IcaLogonTickets { get; set; }

        private static readonly string CTXS_RESOURCES_PROXY_STATE = "CtxsResourcesProxyState";

        public static StoreProxyState GetResourcesProxyState(HttpContextBase HttpContext)
        {
            // A missing entry, as on a session's first request, triggers creation, so callers
            // never receive null.
            if (HttpContext.Session[CTXS_RESOURCES_PROXY_STATE] == null)
            {
                // Only IcaLogonTickets, set here, and IcaFileCache, set by its field initializer,
                // start non-null. ResourcesCache, IconIdToUrlCache, SessionsMap and AuthChallenge
                // stay null until a caller assigns them.
                var storeProxyState = new StoreProxyState
                {
                    IcaLogonTickets = new List<string>()
                };
                HttpContext.Session[CTXS_RESOURCES_PROXY_STATE] = storeProxyState;
            }

            // Anything other than a StoreProxyState stored under this key makes the cast throw
            // InvalidCastException.
            return (StoreProxyState)HttpContext.Session[CTXS_RESOURCES_PROXY_STATE];
        }
    }
}
