using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    /// <summary>
    /// An endpoint that a service publishes: its id, its url (relative to the web application
    /// unless absolute) and its capabilities. Two endpoint routes are equal when their ids are.
    /// </summary>
    public class EndpointRoute
    {
        public string Id { get; set; }

        public string Url { get; set; }

        public List<string> Capabilities { get; set; }

        public bool IsAbsoluteUrl
        {
            get { return Url != null && Uri.IsWellFormedUriString(Url, UriKind.Absolute); }
        }

        /// <summary>
        /// Splits a comma-separated capabilities attribute: " a, b ," gives ["a", "b"].
        /// </summary>
        internal static List<string> ParseCapabilities(string capabilities)
        {
            return (capabilities ?? string.Empty).Split(',').Select(capability => capability.Trim()).Where(capability => capability.Length > 0).ToList();
        }

        public override bool Equals(object obj)
        {
            var other = obj as EndpointRoute;
            return other != null && string.Equals(Id, other.Id, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
