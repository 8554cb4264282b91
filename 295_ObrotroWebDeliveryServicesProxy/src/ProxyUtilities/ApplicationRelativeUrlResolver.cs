using System;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Turns an absolute path of this web application into one relative to its root, so the same
    /// page works under any virtual directory.
    /// </summary>
    public class ApplicationRelativeUrlResolver
    {
        private readonly string applicationPath;

        public ApplicationRelativeUrlResolver(string applicationPath)
        {
            this.applicationPath = applicationPath ?? "/";
        }

        /// <summary>
        /// With the application at "/Store", "/Store/Authentication/Login" gives
        /// "Authentication/Login"; a path outside the application loses only its leading '/'.
        /// </summary>
        public string ToRelativePath(string path)
        {
            if (path == null)
            {
                return null;
            }

            if (path.StartsWith(applicationPath, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(applicationPath.Length);
            }

            return path.TrimStart('/');
        }
    }
}
