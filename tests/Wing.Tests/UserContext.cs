/*
 * Implements Context and its UserEnvironmentAdaptor in one object for tests. Every farm gets the
 * one token given to the constructor. Caches are created per CacheType on first request, and all
 * four state getters share one dictionary. CommitState and Destroy do nothing, so state lasts as
 * long as the object.
 */
using System;
using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;

namespace Wing.Tests
{
    /// <summary>
    /// The Context that the store hands the WING providers, here for one user holding one token
    /// for every farm: the user's device, preferences, state and caches.
    /// </summary>
    public sealed class UserContext : Context, UserEnvironmentAdaptor
    {
        private readonly AccessToken token;
        /// <summary>
        /// Holds one dictionary per cache type, filled lazily by getCache. OperationCache,
        /// ScreenCache and getSessionCache all read through it, so repeated calls return the same
        /// instance.
        /// </summary>
        private readonly Dictionary<CacheType, Dictionary<string, object>> caches = new Dictionary<CacheType, Dictionary<string, object>>();
        /// <summary>
        /// Shared by the session, client session, user and device state getters, so a value written
        /// through one is seen through all.
        /// </summary>
        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public UserContext(AccessToken token)
        {
            this.token = token;
            ClientDeviceInfo = new DeviceInfoImpl { ClientName = "TestClient", DeviceId = "TestDevice" };
            AccessPrefs = new AccessPrefsImpl();
        }

        /// <summary>
        /// The source name is ignored, so every source gets the same token.
        /// </summary>
        public AccessToken getAccessToken(string sourceName) { return token; }

        /// <summary>
        /// No access conditions are supplied; callers always get null.
        /// </summary>
        public AccessConditions AccessConditions { get { return null; } }

        public DeviceInfo ClientDeviceInfo { get; private set; }

        public AccessPrefs AccessPrefs { get; private set; }

        /// <summary>
        /// The context is its own user environment, so the cache and state methods below serve both
        /// interfaces.
        /// </summary>
        public UserEnvironmentAdaptor UserEnvironment { get { return this; } }

        public Dictionary<string, object> getCache(CacheType type)
        {
            Dictionary<string, object> cache;
            if (!caches.TryGetValue(type, out cache))
            {
                caches[type] = cache = new Dictionary<string, object>();
            }
            return cache;
        }

        public Dictionary<string, object> OperationCache { get { return getCache(CacheType.OPERATION); } }

        public Dictionary<string, object> ScreenCache { get { return getCache(CacheType.SCREEN); } }

        public string ScopeInfo { get; set; }

        public Dictionary<string, object> getSessionCache() { return getCache(CacheType.SESSION); }
        public Dictionary<string, object> getSessionState() { return state; }
        public Dictionary<string, object> getClientSessionState() { return state; }
        public Dictionary<string, object> getUserState() { return state; }
        public Dictionary<string, object> getDeviceState() { return state; }
        public void CommitState() { }
        public bool IsCommitted() { return false; }
        public void Destroy() { }
    }
}
