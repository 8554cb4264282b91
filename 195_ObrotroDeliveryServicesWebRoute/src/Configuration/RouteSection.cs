using System.Configuration;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// A configuration section that carries the route table of its feature.
    /// </summary>
    public class RouteSection : ConfigurationSection
    {
        public const string RouteTableAttribute = "routeTable";

        [ConfigurationProperty(RouteTableAttribute, IsRequired = false)]
        public RouteTableElement RouteTable
        {
            get { return (RouteTableElement)this[RouteTableAttribute]; }
            set { this[RouteTableAttribute] = value; }
        }
    }
}
