/*
 * Builds the per-request context the wing layer reads from a claims principal and a set of farms.
 * The first constructor derives the access token and optional access conditions from the principal
 * and chains to the second, which does all setup. Every named farm is mapped to that same token.
 * The operation and screen caches are new dictionaries owned by this context, while getCache sends
 * SESSION requests to a ServicesUserEnvironmentAdaptor wrapped in
 * SynchronizedUserEnvironmentAdaptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using ISource = com.obrotro.wing.core.ISource;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ServicesContextImpl : Context
    {
        /// <summary>
        /// Keyed by farm name, and every entry holds the one token passed to the constructor.
        /// </summary>
        private readonly Dictionary<string, AccessToken> activeFarms;

        /// <summary>
        /// The static helpers run as constructor arguments, so the token and conditions are
        /// extracted before any field of this instance is set.
        /// </summary>
        public ServicesContextImpl(WingAuthenticationConfiguration authConfig,
                                   IEnumerable<ISource> farms,
                                   IClaimsPrincipal claimsPrincipal)
            : this(farms,
                   ExtractAccessToken(claimsPrincipal, authConfig),
                   ExtractAccessConditions(claimsPrincipal))
        { }

        public ServicesContextImpl(IEnumerable<ISource> farms,
                                   AccessToken accessToken,
                                   AccessConditions accessConditions)
        {
            ClientDeviceInfo = new DeviceInfoImpl();
            AccessPrefs = new AccessPrefsImpl();
            OperationCache = new Dictionary<string, object>();
            ScreenCache = new Dictionary<string, object>();
            UserEnvironment = new SynchronizedUserEnvironmentAdaptor(new ServicesUserEnvironmentAdaptor());
            AccessConditions = accessConditions;
            // Null farms are skipped, but two farms with the same Name make ToDictionary throw, so
            // names must be unique.
            activeFarms = farms
                .WhereNotNull()
                .ToDictionary(farm => farm.Name, farm => accessToken);
        }

        public AccessToken getAccessToken(string sourceName)
        {
            // Lookup uses the farm name exactly as given at construction; any known farm yields
            // the same shared token.
            var accessToken = activeFarms.GetOrDefault(sourceName);
            return accessToken;
        }

        public AccessConditions AccessConditions { get; private set; }

        public DeviceInfo ClientDeviceInfo { get; private set; }

        public AccessPrefs AccessPrefs { get; private set; }

        public UserEnvironmentAdaptor UserEnvironment { get; private set; }

        /// <summary>
        /// Dispatches on the cache type: OPERATION and SCREEN return dictionaries that live as long
        /// as this context, SESSION returns the user environment's cache, and any other value
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<string, object> getCache(CacheType type)
        {
            if (CacheType.OPERATION == type)
            {
                return OperationCache;
            }
            else if (CacheType.SCREEN == type)
            {
                return ScreenCache;
            }
            else if (CacheType.SESSION == type)
            {
                // With the adaptor built in the constructor, this returns its single session
                // dictionary, so every SESSION call sees the same instance.
                return UserEnvironment.getSessionCache();
            }
            else
            {
                throw new ArgumentException("Unknown cache type: " + type);
            }
        }

        public Dictionary<string, object> OperationCache { get; private set; }

        public Dictionary<string, object> ScreenCache { get; private set; }

        /// <summary>
        /// No constructor sets this, so it stays null until a caller assigns it.
        /// </summary>
        public string ScopeInfo { get; set; }

        /// <summary>
        /// Returns null unless a GatewaysConfiguration is registered and has
        /// RequireTokenConsistency set. In that case it takes conditions from the first claim
        /// passing HasAccessInfo, and still returns null if no claim matches.
        /// </summary>
        private static AccessConditions ExtractAccessConditions(IClaimsPrincipal principal)
        {
            AccessConditions conditionHolder = null;

            var gateways = ServiceLocation.GetInstanceOrDefault<GatewaysConfiguration>();
            if (gateways != null && gateways.RequireTokenConsistency)
            {
                conditionHolder = principal.Claims
                                           .Where(HasAccessInfoClaim.HasAccessInfo)
                                           .Select(GetAccessConditions)
                                           .FirstOrDefault();
            }

            return conditionHolder;
        }

        private static AccessConditions GetAccessConditions(Claim claim)
        {
            var sessionId = HasAccessInfoClaim.SessionId(claim);
            var conditions = HasAccessInfoClaim.Conditions(claim);
            var farmName = HasAccessInfoClaim.FarmName(claim);
            var farmGuid = HasAccessInfoClaim.FarmId(claim);

            // A present conditions sequence is copied into a list, and a null one is passed on as
            // null.
            return new AccessConditions(sessionId, conditions == null ? null : conditions.ToList(), farmName, farmGuid);
        }

        /// <summary>
        /// Only the Token from the converter's result is kept; the rest is discarded.
        /// </summary>
        private static AccessToken ExtractAccessToken(IClaimsPrincipal claimsPrincipal,
                                                      WingAuthenticationConfiguration authConfiguration)
        {
            return AccessTokenConverter.GetAccessToken(claimsPrincipal, authConfiguration).Token;
        }
    }
}
