/*
 * String helpers for URLs: joining fragments with single slashes, reading the last path segment,
 * cutting a URL down to scheme, host and explicit port, and testing whether System.Uri accepts a
 * string.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public static class UrlHelper
    {
        public static string JoinUrlFragments(params string[] fragments)
        {
            if (fragments == null)
            {
                throw new ArgumentNullException("fragments");
            }

            // Null entries are rejected as well, so {"a", null} fails before any joining.
            if (fragments.Any(x => x == null))
            {
                throw new ArgumentNullException("fragments", Resources.UrlHelper_Error_EachFragmentMustNotBeNull);
            }

            var finalUrl = string.Empty;
            var isFirstFragment = true;

            foreach (var fragment in fragments)
            {
                if (isFirstFragment)
                {
                    finalUrl = fragment;
                    isFirstFragment = false;
                }
                else
                {
                    finalUrl = finalUrl.TrimEnd('/') + "/" + fragment.TrimStart('/');
                }
            }

            return finalUrl;
        }

        public static string GetLastUrlSegmentOrDefault(string url, string defaultValue)
        {
            var lastSegment = defaultValue;
            // A null or unparsable url throws here, is swallowed, and yields defaultValue.
            try
            {
                var uri = new Uri(url);
                var last = uri.Segments[uri.Segments.Length - 1];

                if (!string.IsNullOrEmpty(last) && !last.Equals("/"))
                {
                    lastSegment = last;
                }
            }
            catch
            {
            }

            Logger.TraceInfo("GetLastUrlSegmentOrDefault: [Url: {0}] [LastUrlSegment: {1}]", url, lastSegment);
            return lastSegment;
        }

        public static string StripPath(string inputUrl)
        {
            var url = new Uri(inputUrl);
            string returnUrl;
            if (inputUrl.ToLower().Contains(url.Host + ":" + url.Port))
            {
                returnUrl = url.Scheme + Uri.SchemeDelimiter + url.Host + ":" + url.Port;
            }
            else
            {
                returnUrl = String.Format("{0}{1}{2}", url.Scheme, Uri.SchemeDelimiter, url.Host);
            }

            return returnUrl;
        }

        public static bool IsValidUri(string uriString)
        {
            try
            {
                Uri uri = new Uri(uriString);
                // Any constructor exception, including one for a null or relative string, makes
                // this false.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
