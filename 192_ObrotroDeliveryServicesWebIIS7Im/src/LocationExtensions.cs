/*
 * Checks, ignoring case, whether subLocation is location itself or lies beneath it on whole
 * '/'-separated segments, not merely sharing a string prefix.
 */
using System;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.IIS7.Impl
{
    public static class LocationExtensions
    {
        public static bool ContainsLocation(this string location, string subLocation)
        {
            if (location.Equals(subLocation, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!subLocation.StartsWith(location, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var locationSegments = location.TrimEnd('/').Split('/');
            var subLocationSegments = subLocation.Split('/');

            // Each location segment must match the sub-location segment at the same index, so
            // "/a/b" contains "/a/b/c" but not "/a/bc".
            return !locationSegments.Where((t, segment) => !t.Equals(subLocationSegments[segment], StringComparison.OrdinalIgnoreCase)).Any();
        }
    }
}
