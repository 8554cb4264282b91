/*
 * Reads one route of a route table. InternalEndpointsHelper walks these elements and uses
 * HasEndpointId, EndpointId, Url and GetCapabilities to decide whether a route publishes an
 * endpoint. A route that does becomes an EndpointRoute carrying this route's url and its parsed
 * capabilities. Routes that are left out are counted in an InvalidEndpointsState.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// One route: its url pattern, the handler that serves it (MVC when none is named), its
    /// defaults, constraints and data tokens, and the endpoint it publishes, if any.
    /// </summary>
    public class RouteElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string UrlAttribute = "url";
        private const string OrderAttribute = "order";
        private const string HandlerAttribute = "handler";
        private const string EndpointIdAttribute = "endpointId";
        private const string CapabilitiesAttribute = "capabilities";
        private const string DefaultsAttribute = "defaults";
        private const string ConstraintsAttribute = "constraints";
        private const string DataAttribute = "data";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public String Name
        {
            get { return (String)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        /// <summary>
        /// An omitted url reads as null. That null is copied into an endpoint's Url, where
        /// IsAbsoluteUrl treats it as not absolute.
        /// </summary>
        [ConfigurationProperty(UrlAttribute, IsRequired = false, DefaultValue = null)]
        public String Url
        {
            get { return (String)this[UrlAttribute]; }
            set { this[UrlAttribute] = value; }
        }

        /// <summary>
        /// An omitted order reads as 0.
        /// </summary>
        [ConfigurationProperty(OrderAttribute, IsRequired = false, DefaultValue = 0)]
        public Int32 Order
        {
            get { return (Int32)this[OrderAttribute]; }
            set { this[OrderAttribute] = value; }
        }

        /// <summary>
        /// Assembly-qualified name of an IRouteHandler.
        /// </summary>
        [ConfigurationProperty(HandlerAttribute, IsRequired = false)]
        public String Handler
        {
            get { return (String)this[HandlerAttribute]; }
            set { this[HandlerAttribute] = value; }
        }

        /// <summary>
        /// The id under which the route is published as an endpoint.
        /// </summary>
        [ConfigurationProperty(EndpointIdAttribute, IsRequired = false)]
        public String EndpointId
        {
            get { return (String)this[EndpointIdAttribute]; }
            set { this[EndpointIdAttribute] = value; }
        }

        /// <summary>
        /// Comma-separated capabilities of the endpoint.
        /// </summary>
        [ConfigurationProperty(CapabilitiesAttribute, IsRequired = false)]
        public String Capabilities
        {
            get { return (String)this[CapabilitiesAttribute]; }
            set { this[CapabilitiesAttribute] = value; }
        }

        /// <summary>
        /// Defaults, constraints and data are each read as a nested RouteValueCollection under
        /// their own attribute name.
        /// </summary>
        [ConfigurationProperty(DefaultsAttribute, IsRequired = false)]
        public RouteValueCollection Defaults
        {
            get { return (RouteValueCollection)this[DefaultsAttribute]; }
            set { this[DefaultsAttribute] = value; }
        }

        [ConfigurationProperty(ConstraintsAttribute, IsRequired = false)]
        public RouteValueCollection Constraints
        {
            get { return (RouteValueCollection)this[ConstraintsAttribute]; }
            set { this[ConstraintsAttribute] = value; }
        }

        [ConfigurationProperty(DataAttribute, IsRequired = false)]
        public RouteValueCollection Data
        {
            get { return (RouteValueCollection)this[DataAttribute]; }
            set { this[DataAttribute] = value; }
        }

        /// <summary>
        /// Whether the route names an endpoint id at all, even an empty one.
        /// </summary>
        public Boolean HasEndpointId
        {
            // ValueOrigin is SetHere only when the attribute is written on this element itself,
            // not when the value comes from the default. So endpointId="" counts as present and
            // the route is counted in EmptyEndpointCount. A route with no endpointId but
            // capabilities="read" is counted in CapabilitiesWithoutEndpointCount.
            get { return ElementInformation.Properties[EndpointIdAttribute].ValueOrigin == PropertyValueOrigin.SetHere; }
        }

        /// <summary>
        /// Uses the same parsing as EndpointElement: " a, b ," gives ["a", "b"], and a missing
        /// attribute gives an empty list.
        /// </summary>
        public List<String> GetCapabilities()
        {
            return EndpointRoute.ParseCapabilities(Capabilities);
        }
    }
}
