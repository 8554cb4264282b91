/*
 * Tests whether one slash-separated location equals or lies under another, ignoring case. Exact
 * matches pass and non-prefixes fail. Otherwise each segment of the parent, without its trailing
 * slash, must equal the child's segment at the same position.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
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

            string[] pathLocations = location.TrimEnd('/').Split('/');
            string[] pathSubLocations = subLocation.Split('/');

            // Example: "/Default/App" against "/default/apple" passes the prefix test, but segment
            // "App" differs from "apple", so the result is false.
            var r = pathLocations.Where((t, segment) => !t.Equals(pathSubLocations[segment], StringComparison.OrdinalIgnoreCase));

            return !r.Any();
        }
    }
}
