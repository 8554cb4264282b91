using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class ReceiverConfiguration : System.Configuration.ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";
        private const string DownloadUrlAttribute = "downloadURL";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool Enabled
        {
            // Required, with no default.
            get { return (bool) base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(DownloadUrlAttribute, IsRequired = false, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string DownloadUrl
        {
            // Optional, defaulting to empty.
            get { return (string)base[DownloadUrlAttribute]; }
            set { base[DownloadUrlAttribute] = value; }
        }
    }
}
