using System;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    /// <summary>
    /// Checks of IIS virtual paths, such as "/" or "/Obrotro/Store".
    /// </summary>
    public static class VirtualPathExtensions
    {
        /// <summary>
        /// Whether the path is an absolute virtual path: it starts with "/", uses no backslash, query
        /// or fragment, and is a well-formed relative URI.
        /// </summary>
        public static bool IsWellFormedVirtualPath(this string virtualPath)
        {
            return !String.IsNullOrEmpty(virtualPath)
                && virtualPath.StartsWith("/", StringComparison.Ordinal)
                && virtualPath.IndexOfAny(new[] { '\\', '?', '#' }) == -1
                && Uri.IsWellFormedUriString(virtualPath, UriKind.Relative);
        }
    }
}
