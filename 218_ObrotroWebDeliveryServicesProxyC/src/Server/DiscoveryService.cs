using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// Configuration element for the DiscoveryAPI
    /// </summary>
    public class DiscoveryService : ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string UrlAttribute = "url";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string RunDiscoveryAtAppStartAttribute = "runDiscoveryAtAppStart";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UrlAttribute, IsRequired = true, DefaultValue = null)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Url
        {
            // Marked required but with a null default, so callers may still see null here.
            get { return (string)base[UrlAttribute]; }
            set { base[UrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(RunDiscoveryAtAppStartAttribute, IsRequired = false, DefaultValue = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool RunDiscoveryAtAppStart
        {
            // Defaults to true when the attribute is omitted.
            get { return (bool)base[RunDiscoveryAtAppStartAttribute]; }
            set { base[RunDiscoveryAtAppStartAttribute] = value; }
        }
	}

    /// <summary>
    /// Configuration class for the EndpointsAPI
    /// </summary>
    public class EndpointsService
    {
        /// <summary>
        /// The EndpointAPI Url
        /// </summary>
        public string Url { get; set; }
	}   

}
