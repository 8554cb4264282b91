using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Configuration;
using System.Web.Hosting;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// Finds the route tables of every section in the configuration: the override when one is
    /// set, else the web application's Web.config, else the program's own configuration file.
    /// </summary>
    public static class RouteTableHelper
    {
        public static List<RouteTableElement> GetAllRouteTableElements()
        {
            var configuration = ConfigurationUtil.OverrideConfiguration ?? OpenConfiguration();
            return configuration.FindAllSections().SelectMany(GetRouteTableElements).ToList();
        }

        private static System.Configuration.Configuration OpenConfiguration()
        {
            return HostingEnvironment.IsHosted
                ? WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath)
                : ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        /// <summary>
        /// The route tables that the section's file holds, whatever property of the section
        /// carries them.
        /// </summary>
        private static IEnumerable<RouteTableElement> GetRouteTableElements(ConfigurationSection section)
        {
            return section.ElementInformation.Properties.Cast<PropertyInformation>()
                .Select(property => property.Value as RouteTableElement)
                .Where(routeTable => routeTable != null && routeTable.ElementInformation.IsPresent);
        }
    }
}
