/*
 * Reads one entry of the routing section's endpoint list. ExternalEndpointsHelper copies each
 * entry's id, url and parsed capabilities into an EndpointRoute.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    /// <summary>
    /// An endpoint listed in the routing section: &lt;add id="…" url="…" capabilities="a,b"/&gt;.
    /// </summary>
    public class EndpointElement : ConfigurationElement
    {
        private const string IdAttribute = "id";
        private const string UrlAttribute = "url";
        private const string CapabilitiesAttribute = "capabilities";

        /// <summary>
        /// Id is the element's key as well as required, so it is what the collection holds entries
        /// under.
        /// </summary>
        [ConfigurationProperty(IdAttribute, IsRequired = true, IsKey = true)]
        public String Id
        {
            get { return (String)this[IdAttribute]; }
            set { this[IdAttribute] = value; }
        }

        [ConfigurationProperty(UrlAttribute, IsRequired = true)]
        public String Url
        {
            get { return (String)this[UrlAttribute]; }
            set { this[UrlAttribute] = value; }
        }

        [ConfigurationProperty(CapabilitiesAttribute, IsRequired = false)]
        public String Capabilities
        {
            get { return (String)this[CapabilitiesAttribute]; }
            set { this[CapabilitiesAttribute] = value; }
        }

        /// <summary>
        /// Parses the attribute on every call: capabilities="read, write," gives ["read", "write"],
        /// and an omitted attribute gives an empty list.
        /// </summary>
        public List<String> GetCapabilities()
        {
            return EndpointRoute.ParseCapabilities(Capabilities);
        }
    }
}
