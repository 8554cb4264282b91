using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class Communication : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string AttemptsAttribute = "attempts";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string TimeoutAttribute = "timeout";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string ProxyAttribute = "proxy";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(AttemptsAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public int Attempts
        {
            // Required, so a missing "attempts" attribute fails when the section loads. The cast
            // assumes the configuration system has already turned the attribute text into an int.
            get { return (int)base[AttemptsAttribute]; }
            set { this[AttemptsAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(TimeoutAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public TimeSpan Timeout
        {
            // The configuration system converts the attribute text to a TimeSpan, so "00:00:30"
            // becomes 30 seconds. There is no default, so the attribute must be present.
            get { return (TimeSpan)base[TimeoutAttribute]; }
            set { base[TimeoutAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ProxyAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public Proxy Proxy
        {
            // Proxy is a nested child element, not an attribute. Being required, a missing proxy
            // element fails on load, so callers can read its members without a null check.
            get { return (Proxy)base[ProxyAttribute]; }
            set { base[ProxyAttribute] = value; }
        }

    }
}
