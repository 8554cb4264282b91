using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route;
using System;
using System.Linq;
using System.Web;
using System.Web.Routing;

namespace Obrotro.DeliveryServices.Web.Route
{
    public static class RoutingHelper
    {
        /// <summary>
        /// Returns null when no RoutingConfiguration is registered, so callers must handle a
        /// missing configuration.
        /// </summary>
        public static string GetHostBaseUrl()
        {
            var configs = ServiceLocation.GetInstanceOrDefault<RoutingConfiguration>();
            return configs != null ? configs.HostBaseUrl : null;
        }

        /// <summary>
        /// Same lookup as GetHostBaseUrl; null only when no configuration is registered, otherwise
        /// never null because the parser stores an empty string.
        /// </summary>
        public static string GetServiceName()
        {
            var configs = ServiceLocation.GetInstanceOrDefault<RoutingConfiguration>();
            return configs != null ? configs.ServiceName : null;
        }

        /// <summary>
        /// Converts a virtual path to a relative path for routing purposes.
        /// </summary>
        /// <param name="virtualPath">The virtual path to convert, may not be null</param>
        public static string ToRelativePath(string virtualPath)
        {
            // Uses the current request context; outside a request HttpContext.Current is null and
            // the application path becomes empty.
            return ToRelativePath(virtualPath, HttpContext.Current);
        }

        /// <summary>
        /// Converts a virtual path to a relative path for routing purposes.
        /// </summary>
        /// <param name="virtualPath">The virtual path to convert, may not be null</param>
        /// <param name="httpContext">The HttpContext to use</param>
        public static string ToRelativePath(string virtualPath, HttpContext httpContext)
        {
            return ToRelativePath(virtualPath, () => GetApplicationPath(httpContext));
        }

        /// <summary>
        /// Converts a virtual path to a relative path for routing purposes.
        /// </summary>
        /// <param name="virtualPath">The virtual path to convert, may not be null</param>
        /// <param name="httpContext">The HttpContextBase to use</param>
        public static string ToRelativePath(string virtualPath, HttpContextBase httpContext)
        {
            return ToRelativePath(virtualPath, () => GetApplicationPath(httpContext));
        }

        /// <summary>
        /// Converts a virtual path to a relative path for routing purposes.
        /// </summary>
        /// <param name="virtualPath">The virtual path to convert, may not be null</param>
        /// <param name="applicationPathAccessor">A function that returns the application path.</param>
        private static string ToRelativePath(string virtualPath, Func<string> applicationPathAccessor)
        {
            if (virtualPath == null)
            {
                throw new ArgumentNullException("virtualPath");
            }
            // A null application path is treated as empty, so "x" becomes "/x" rather than
            // throwing.
            string path = applicationPathAccessor() ?? string.Empty;
            string relative = PathCombine(path, virtualPath);
            return relative;
        }

        /// <summary>
        /// Joins with exactly one slash at the seam: "/app/" + "/x" gives "/app/x", "/app" + "x"
        /// gives "/app/x". Only one slash is removed, and neither argument may be null.
        /// </summary>
        public static string PathCombine(string path1, string path2)
        {
            const string slash = "/";

            bool p1slash = path1.EndsWith(slash, StringComparison.Ordinal);
            bool p2slash = path2.StartsWith(slash, StringComparison.Ordinal);

            if (p1slash && p2slash)
            {
                return path1 + path2.Substring(1);
            }
            if (!p1slash && !p2slash)
            {
                return path1 + slash + path2;
            }
            return path1 + path2;
        }

        /// <summary>
        /// Folds left over the parts: ("a", "b/", "/c") gives "a/b/c".
        /// </summary>
        public static string PathCombine(string path1, params string[] paths)
        {
            return paths.Aggregate(path1, PathCombine);
        }

        private static string GetApplicationPath(HttpContext httpContext)
        {
            return httpContext != null ? httpContext.Request.ApplicationPath : null;
        }

        private static string GetApplicationPath(HttpContextBase httpContext)
        {
            return httpContext != null ? httpContext.Request.ApplicationPath : null;
        }
    }
}
