using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element for Mac OS
    /// </summary>
    public class MacOS : ConfigurationElement
    {
        private const string PathAttribute = "path";
        private const string MinimumSupportOSVersionAttribute = "minimumSupportedOSVersion";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PathAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Path
        {
            // Required, but an empty string is accepted because it is also the default.
            get { return (string) base[PathAttribute]; }
            set { base[PathAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(MinimumSupportOSVersionAttribute, IsRequired = false, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string MinimumSupportedOSVersion
        {
            // Optional, defaulting to empty. It is kept as text, so any version comparison is left
            // to callers.
            get { return (string) base[MinimumSupportOSVersionAttribute]; }
            set { base[MinimumSupportOSVersionAttribute] = value; }
        }
    }
}
