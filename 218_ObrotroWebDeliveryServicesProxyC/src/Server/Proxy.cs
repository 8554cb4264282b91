using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class Proxy : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string EnabledAttribute = "enabled";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string ProcessNameAttribute = "processName";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string PortAttribute = "port";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool Enabled
        {
            // Required, with no default.
            get { return (bool)base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value ; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ProcessNameAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string ProcessName
        {
            // Required string. A missing attribute fails on load, but an empty value is not
            // rejected here.
            get { return (string) base[ProcessNameAttribute]; }
            set { base[ProcessNameAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PortAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public int Port
        {
            // Required and parsed as int, so non-numeric text fails on load. No port range is
            // enforced here.
            get { return (int) base[PortAttribute]; }
            set { base[PortAttribute] = value; }
        }
    }
}
