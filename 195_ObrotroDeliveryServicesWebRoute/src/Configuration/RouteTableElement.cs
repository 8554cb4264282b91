/*
 * Maps a configuration element with two optional child collections, routes and ignoreRoutes, onto
 * typed properties. Each accessor casts whatever the configuration system stores under the
 * attribute name, so these constants must match the element names written in the file.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// The routes of one feature, and the urls that routing leaves alone.
    /// </summary>
    public class RouteTableElement : ConfigurationElement
    {
        private const string RoutesAttribute = "routes";
        private const string IgnoreRoutesAttribute = "ignoreRoutes";

        /// <summary>
        /// The routes element is optional, so a route table may hold only ignored urls, only
        /// routes, or neither.
        /// </summary>
        [ConfigurationProperty(RoutesAttribute, IsRequired = false)]
        public RouteElementCollection Routes
        {
            get { return (RouteElementCollection)this[RoutesAttribute]; }
            set { this[RoutesAttribute] = value; }
        }

        [ConfigurationProperty(IgnoreRoutesAttribute, IsRequired = false)]
        public IgnoreElementCollection IgnoreRoutes
        {
            get { return (IgnoreElementCollection)this[IgnoreRoutesAttribute]; }
            set { this[IgnoreRoutesAttribute] = value; }
        }
    }
}
