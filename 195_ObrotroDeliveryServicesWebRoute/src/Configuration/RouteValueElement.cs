/*
 * One name/value pair of a route value collection, read from the name and value attributes. The
 * required name is the key that identifies the entry within its collection.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    public class RouteValueElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string ValueAttribute = "value";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public String Name
        {
            get { return (String)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        /// <summary>
        /// Optional, so an entry may give a name alone; RouteValueCollection.GetValues copies this
        /// value into the route dictionary as it stands.
        /// </summary>
        [ConfigurationProperty(ValueAttribute, IsRequired = false)]
        public String Value
        {
            get { return (String)this[ValueAttribute]; }
            set { this[ValueAttribute] = value; }
        }
    }
}
