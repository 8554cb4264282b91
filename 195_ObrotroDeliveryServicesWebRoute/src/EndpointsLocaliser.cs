/*
 * Builds the localised message text for endpoint and routing configuration problems by reading
 * resource strings and, where a message takes arguments, filling them in with string.Format.
 */
using Obrotro.DeliveryServices.Web.Route.Properties;
using System;

namespace Obrotro.DeliveryServices.Web.Route
{
    public static class EndpointsLocaliser
    {
        public static string IgnoringEmptyEndpointId()
        {
            return Resources.EmptyEndpointIdIgnored;
        }

        public static string IgnoringProtocolsWithNoEndpointId()
        {
            return Resources.EndpointWithProtocolsButNoIdIgnored;
        }

        public static string MultipleEndpointsForId(string endpointId)
        {
            return string.Format(Resources.DuplicateEndpointId, endpointId);
        }

        public static string MultipleEndpointsForIds(string[] endpointIds)
        {
            // All duplicate ids go into one argument joined by commas, so {"a", "b"} appears as
            // "a,b" in the message.
            return string.Format(Resources.DuplicateEndpointIds, String.Join(",", endpointIds));
        }

        public static string MissingOrInvalidRoutingSection(string sectionName)
        {
            return string.Format(Resources.MissingOrInvalidRoutingSection, sectionName ?? string.Empty);
        }
    }
}
