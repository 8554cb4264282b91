using System;
using System.Configuration;
using System.Web.Routing;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// Named route values: the defaults, constraints or data tokens of a route.
    /// </summary>
    [ConfigurationCollection(typeof(RouteValueElement))]
    public class RouteValueCollection : ConfigurationElementCollection<String, RouteValueElement>
    {
        public RouteValueDictionary GetValues()
        {
            var values = new RouteValueDictionary();
            foreach (var element in Entries())
            {
                values[element.Name] = element.Value;
            }
            return values;
        }
    }
}
