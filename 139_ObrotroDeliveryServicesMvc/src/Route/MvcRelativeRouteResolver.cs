using System;
using System.Web.Routing;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Mvc.Route
{
    /// <summary>
    /// MVC relative path resolver
    /// </summary>
    public class MvcRelativeRouteResolver : IRouteResolver
    {
        private readonly RequestContext requestContext;
        /// <summary>
        /// The first route found for a hint is kept and reused for every later call with that hint,
        /// even if the route values differ.
        /// </summary>
        private readonly ConcurrentCache<string, RouteBase> routeLookup = new ConcurrentCache<string, RouteBase>();

        /// <summary>
        /// Initialises a new instance of MvcRelativeRouteResolver
        /// </summary>
        /// <param name="requestContext">The RequestContext to pass to a VirtualPathProvider</param>
        public MvcRelativeRouteResolver(RequestContext requestContext)
        {
            this.requestContext = requestContext;
        }

        /// <summary>
        /// Resolves the abstract path
        /// </summary>
        /// <param name="routeValues">MVC routing data passed to an RouteTable RouteValueDictionary. This provides controller names, action names and route data</param>
        /// <param name="hint">A hint string to determine which route to use, when building the abstract route</param>
        /// <returns>An abstract path, i.e. /kind-1/controller/action?param1=value</returns>
        public string ResolveRoute(RouteValueDictionary routeValues, string hint)
        {
            // Without a hint, or when the hinted route yields no path, the whole route table is
            // asked instead.
            string virtualPath = FindRelativePathUsingHint(routeValues, hint)
                                 ?? FindRelativePathFromRouteTable(routeValues);

            if (!String.IsNullOrEmpty(virtualPath))
            {
                // Only paths that are not already well-formed relative URIs are escaped, so an
                // already escaped path is not escaped twice.
                if (!Uri.IsWellFormedUriString(virtualPath, UriKind.Relative))
                {
                    virtualPath = Uri.EscapeUriString(virtualPath);
                }
            }

            return virtualPath;
        }

        private string FindRelativePathFromRouteTable(RouteValueDictionary routeValues)
        {
            VirtualPathData data = RouteTable.Routes.GetVirtualPath(requestContext, routeValues);

            if (data == null || string.IsNullOrEmpty(data.VirtualPath))
            {
                return null;
            }
            return data.VirtualPath;
        }

        private string FindRelativePathUsingHint(RouteValueDictionary routeValues, string hint)
        {
            if (String.IsNullOrEmpty(hint))
            {
                return null;
            }

            // A null route is cached too, so once a hint fails to match it keeps falling back to
            // the route table for that hint.
            var activeRoute = routeLookup.GetOrCreate(hint, _key => GetRouteForRouteValues(routeValues));
            if (activeRoute == null)
            {
                return null;
            }

            VirtualPathData data = activeRoute.GetVirtualPath(requestContext, routeValues);
            if (data == null || String.IsNullOrEmpty(data.VirtualPath))
            {
                return null;
            }

            // The hinted route's path is made relative to the current application before
            // returning.
            return RoutingHelper.ToRelativePath(data.VirtualPath, requestContext.HttpContext);
        }

        private RouteBase GetRouteForRouteValues(RouteValueDictionary routeValues)
        {
            VirtualPathData data = RouteTable.Routes.GetVirtualPath(requestContext, routeValues);
            if (data == null)
            {
                return null;
            }
            return data.Route;
        }
    }
}
