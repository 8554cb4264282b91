using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.AGDiscover.Configuration
{

    /// <summary>
    /// Configuration elements for AGDiscover.WCF endpoint.
    /// </summary>
    public class AGDiscoverSection : ConfigurationSection
    {
        /// <summary>
        /// Must match the attribute string in the ConfigurationProperty attribute and the indexer
        /// keys below, or the lookup returns nothing.
        /// </summary>
        private const string RouteTableAttribute = "routeTable";

        /// <summary>
        /// Gets or sets the route table.
        /// </summary>
        [ConfigurationProperty(RouteTableAttribute, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            // IsRequired makes System.Configuration reject a section lacking this element when it
            // loads.
            get { return (RouteTableElement)this[RouteTableAttribute]; }
            set { this[RouteTableAttribute] = value; }
        }
}
}
