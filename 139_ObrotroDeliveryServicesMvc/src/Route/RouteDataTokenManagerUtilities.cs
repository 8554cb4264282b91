using System;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.Mvc.Route
{
    /// <summary>
    /// A set of extension methods for making it easier to work with token managers in ControllerBase.
    /// </summary>
    public static class RouteDataTokenManagerUtilities
    {
        /// <summary>
        /// The RouteData key used to find the TokenManager
        /// </summary>
        public static readonly string TokenManagerKey = "TokenManager";

        /// <summary>
        /// The RouteData key used to find the TokenService ID from within the TokenManager's collection of TokenServices
        /// </summary>
        public static readonly string TokenServiceIdKey = "TokenServiceId";

        /// <summary>
        /// Gets the commercial AccessGateway ITokenService for the TokenManager ID found in the current RouteData instance DataTokens collection.
        /// <para>Currently commercial AccessGateway sites will be loaded as an additional site. Therefore all commercial AccessGateway resources must have the TokenManager ITokenServiceId added to the resource's
        /// routing data. This is done using the methods in RouteTableExtensions. This method then queries the TokenManager to obtain the TokenService and its keys to correctly handle and generate
        /// encrypted tokens for this AccessGateway instance.</para>
        /// </summary>
        /// <param name="routeData">The current request routing data which should container the DataTokens needed to look up the TokenService</param>
        /// <returns>Null or the TokenService from the TokenManager, referenced in the current RouteData DataTokens collection</returns>
        [Obsolete("Use MethodAccessException that takes a TokenManager parameter")]
        public static ITokenService GetTokenManagerService(System.Web.Routing.RouteData routeData)
        {
            // A missing token manager is logged and yields null instead of throwing.
            var tokenManager = RouteDataUtils.GetRouteDataObject<ITokenManager>(routeData.DataTokens, TokenManagerKey);

            if (tokenManager == null)
            {
                // Controller and action are cast straight to string from RouteData values; a
                // non-string value there would throw.
                MvcHelpersLogger.NoTokenManagerConfigured(
                    (string)routeData.Values["controller"],
                    (string)routeData.Values["action"],
                    TokenManagerKey);

                return null;
            }

            return GetTokenManagerService(tokenManager, routeData);
        }

        /// <summary>
        /// Gets the commercial AccessGateway ITokenService for the TokenService ID found in the categorised particular instance of a TokenManager.
        /// <para>Currently commercial AccessGateway sites will be loaded as an additional site. Therefore all commercial AccessGateway resources must have the TokenManager ITokenServiceId added to the resource's
        /// routing data, which <see cref="RouteTableExtensions">RouteTableExtensions</see> performs. This method then queries the TokenManager to obtain the TokenService and its keys to correctly handle and generate
        /// encrypted tokens for this AccessGateway instance.</para>
        /// </summary>
        /// <param name="tokenManager">The TokenManager container for the TokenService being requested</param>
        /// <param name="routeData">The current request routing data which should container the DataTokens needed to look up the TokenService</param>
        /// <returns>Null or the TokenService from the TokenManager, referenced in the current RouteData DataTokens collection</returns>
        public static ITokenService GetTokenManagerService(ITokenManager tokenManager, System.Web.Routing.RouteData routeData)
        {
            // Unlike the RouteData overload, a null manager here is a caller error and throws.
            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            var serviceId = RouteDataUtils.GetRouteDataObject<string>(routeData.DataTokens, TokenServiceIdKey);

            // A missing or empty service id, and an id the manager does not know, are both logged
            // and return null.
            if (string.IsNullOrEmpty(serviceId))
            {
                MvcHelpersLogger.NoTokenManagerService(
                    (string)routeData.Values["controller"],
                    (string)routeData.Values["action"],
                    TokenServiceIdKey);

                return null;
            }

            // A manager with no service collection at all is treated like an unknown id.
            if (tokenManager.Services == null || !tokenManager.Services.ContainsKey(serviceId))
            {
                MvcHelpersLogger.NoSuchTokenManagerService(
                    (string)routeData.Values["controller"],
                    (string)routeData.Values["action"],
                    serviceId);

                return null;
            }

            return tokenManager.Services[serviceId];
        }
    }
}
