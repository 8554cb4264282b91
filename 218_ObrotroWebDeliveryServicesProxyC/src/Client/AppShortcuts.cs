using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element for Application shortcuts
    /// </summary>
    public class AppShortcuts : ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";
        private const string AllowSessionReconnectAttribute = "allowSessionReconnect";

        /// <summary>
        /// Indicates Enable/Disable Applications shortcuts in start menu
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool Enabled
        {
            // Required, with no default.
            get { return (bool)base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value; }
        }

        /// <summary>
        ///  Indicates whether to allow session reconnect when new app clicked in case of concurrent sessions limit gets reached
        /// </summary>
        [ConfigurationProperty(AllowSessionReconnectAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool AllowSessionReconnect
        {
            // Required, with no default.
            get { return (bool)base[AllowSessionReconnectAttribute]; }
            set { base[AllowSessionReconnectAttribute] = value; }
        }

    }
}
