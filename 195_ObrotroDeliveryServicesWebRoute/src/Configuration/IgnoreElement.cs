using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// A url pattern that routing passes by, e.g. "{resource}.axd/{*pathInfo}".
    /// </summary>
    public class IgnoreElement : ConfigurationElement
    {
        private const string UrlAttribute = "url";

        [ConfigurationProperty(UrlAttribute, IsRequired = true, IsKey = true)]
        public String Url
        {
            get { return (String)this[UrlAttribute]; }
            set { this[UrlAttribute] = value; }
        }
    }
}
