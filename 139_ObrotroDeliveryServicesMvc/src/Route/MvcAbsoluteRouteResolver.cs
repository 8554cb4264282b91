using System;
using System.Web;
using System.Web.Routing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Mvc.Route
{
    /// MVC absolute path resolver. Produces URIs that can be shared externally.
    /// Resolves the url that will be used to route the specified controller / action and route value pairs to. Unlike the standard behaviour of MVC,
    /// no query string parameters are appended to the return URL.
    /// 
    /// Unlike standard MVC behaviour, a route does not need to be specified in routeValues. A routeName will be automatically looked up
    /// that when used, will match the supplied routeValues.
    /// 
    /// At first, this class will use a routeHint value (normally a string) to determine the exact route to
    /// use to generate a URL for the specified routeValues. This route (i.e. MapRoute) is then cached for use when the same hint is used again,
    /// no longer using other route hints. This allows a specific URL to be used to determine the URL N times, avoiding Failover!
    /// If the MVC Framework is using URLs with hosportal-17, hosportal-18 etc., virtual directories, the Host URL will be replaced with the host URL from MVC's RouteTable.
    /// This is necessary as Microsoft's IIS hosting and Development Server hosting URLs are criss-crossed when using URL rewrite to host URLs like kind-1 kind-2 etc.

    public class MvcAbsoluteRouteResolver : IRouteResolver
    {
        /// <summary>
        /// Called on each resolve rather than once, so a host base URL that becomes available later
        /// is picked up.
        /// </summary>
        private readonly Func<string> hostBaseUrlGetter;
        private readonly RequestContext requestContext;
        private readonly IRouteResolver relativeResolver;

        /// <summary>
        /// Initialization of a new instance of MvcAbsoluteRouteResolver.
        /// </summary>
        /// <param name="requestContext">The RequestContext to pass to a VirtualPathProvider</param>
        public MvcAbsoluteRouteResolver(RequestContext requestContext)
            : this(requestContext, () => RoutingHelper.GetHostBaseUrl())
        {
        }

        /// <summary>
        /// Initialization of a new instance of MvcAbsoluteRouteResolver.
        /// </summary>
        /// <param name="requestContext">The RequestContext to pass to a VirtualPathProvider</param>
        /// <param name="hostBaseUrlGetter">Provides the host base URL used to generate abstract paths</param>
        public MvcAbsoluteRouteResolver(RequestContext requestContext, Func<string> hostBaseUrlGetter)
        {
            this.hostBaseUrlGetter = hostBaseUrlGetter;
            this.requestContext = requestContext;
            // The relative resolver holds its own hint-to-route cache, so hints are remembered for
            // the lifetime of this resolver instance.
            this.relativeResolver = new MvcRelativeRouteResolver(requestContext);
        }

        /// <summary>
        /// Resolves the url that will be used to route the specified controller / action pair to. Unlike the standard behaviour of MVC,
        /// no query string parameters are appended to the return URL.
        /// 
        /// Unlike standard MVC behaviour, a route does not need to be specified in routeValues. A routeName will be automatically looked up
        /// that when used, will match the supplied routeValues.
        /// 
        /// At first, this class will use a routeHint value to determine the exact route to
        /// use to generate a URL for the specified routeValues. This route (i.e. MapRoute) is then cached for use when the same hint is used again,
        /// no longer using other route hints. This allows a specific URL to be used to determine the URL N times, avoiding Failover!
        /// 
        /// If the MVC Framework is using URLs with hosportal-17, hosportal-18 etc., virtual directories, the Host URL will be replaced with the host URL from MVC's RouteTable.
        /// This is necessary as Microsoft's IIS hosting and Development Server hosting URLs are criss-crossed when using URL rewrite to host URLs like kind-1 kind-2 etc.
        /// </summary>
        /// <param name="routeValues">MVC routing data passed to an MVC's RouteTable RouteValueDictionary. This provides controller names, action names and route data</param>
        /// <param name="hint">When MVC is asked to use a route, each of the available route combinations are matched with the routeValues to determine a route name that will match.
        /// If this is an absolute URI, any query string parameters will be removed and the URL's domain may be changed to an external URL. This is useful for scenarios such 
        /// as those used in the Interceptor/Access Gateway. In order to avoid Failover behaviour for absolute URIs, a hint string may be provided that will be kept track of.
        /// If a route name is already associated with the hint, that route will be used. Obrotro mangaged behaviour is to set the hint to appinfo and all requests to appinfo will use
        /// the same route, avoiding the Failover behaviour</param>
        /// <returns>A fully qualified URL, containing the domain and any virtual directory</returns>
        public string ResolveRoute(RouteValueDictionary routeValues, string hint)
        {
            var relativeUrl = relativeResolver.ResolveRoute(routeValues, hint);
            // A null relative path is passed through as null instead of producing a bare host URL.
            return relativeUrl != null ? GenerateUrl(requestContext, relativeUrl) : null;
        }

        private string GenerateUrl(RequestContext context, string virtualPath)
        {
            var baseUrl = hostBaseUrlGetter();

            TraceHelper.Tracer.WriteVerbose("HostBaseUrl: '{0}'", baseUrl);
            
            // When no host base URL is set up, the scheme and authority of the current request are
            // used instead.
            if (String.IsNullOrEmpty(baseUrl))
            {
                baseUrl = GetBaseUrlFromRequest(context.HttpContext.Request);
                TraceHelper.Tracer.WriteInformation("No HostBaseUrl from framework, using request value: '{0}'", baseUrl);
            }
            
            return RoutingHelper.PathCombine(baseUrl, virtualPath);
        }
      

        /// <summary>
        /// Obtains the base URL for the current request, taking into account http and https, and explict port numbers that may be specified in the URL
        /// </summary>
        /// <param name="request">The request whose base URL is being returned</param>
        /// <returns>The URL for the request</returns>
        private static string GetBaseUrlFromRequest(HttpRequestBase request)
        {
            return string.Format("{0}{1}{2}", request.Url.Scheme, Uri.SchemeDelimiter, request.Url.Authority);
        }
    }
}
