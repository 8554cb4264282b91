/*
 * Formats the missing-or-invalid routing section message from resources, using an empty string
 * when the section name is null.
 */
using Obrotro.DeliveryServices.Web.Route.Properties;

namespace Obrotro.DeliveryServices.Web.Route
{
    public static class RoutingLocaliser
    {
        public static string MissingOrInvalidRoutingSection(string sectionName)
        {
            return string.Format(Resources.MissingOrInvalidRoutingSection, sectionName ?? string.Empty);
        }
    }
}
