/*
 * Exposes a configuration section with two child elements, a route table and a shared object
 * collection, each stored in and read back from the base section's property indexer.
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.Configuration {
    using System.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Configuration;
    using Obrotro.DeliveryServices.Configuration;
    using Obrotro.DeliveryServices.Web.Route.Configuration;

    public class ExplicitAuthenticationSection : System.Configuration.ConfigurationSection {
        public const string ROUTE_TABLE_ATTRIBUTE = "routeTable";
        public const string COMMON_DATA_ATTRIBUTE = "commonData";

        /// <summary>
        /// The attribute name here must stay equal to ROUTE_TABLE_ATTRIBUTE, because the accessors
        /// index the base store by that constant.
        /// </summary>
        [System.Configuration.ConfigurationProperty("routeTable", IsKey = false)]
        public RouteTableElement RouteTable {
            get {
                // The as cast yields null rather than throwing if the stored value is another
                // type.
                return (base[ROUTE_TABLE_ATTRIBUTE] as RouteTableElement);
            }
            set {
                base[ROUTE_TABLE_ATTRIBUTE] = value;
            }
        }

        /// <summary>
        /// This literal must match COMMON_DATA_ATTRIBUTE for the same reason.
        /// </summary>
        [System.Configuration.ConfigurationProperty("commonData", IsKey = false)]
        public ObjectCollection CommonData {
            get {
                return (base[COMMON_DATA_ATTRIBUTE] as ObjectCollection);
            }
            set {
                base[COMMON_DATA_ATTRIBUTE] = value;
            }
        }
    }
}
