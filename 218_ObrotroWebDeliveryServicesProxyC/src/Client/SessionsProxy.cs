using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class SessionsProxy : System.Configuration.ConfigurationElement
    {
        private const string ListAvailableUrlAttribute = "listAvailableURL";
        private const string LaunchUrlAttribute = "launchURL";
        private const string DisconnectUrlAttribute = "disconnectURL";
        private const string LogoffUrlAttribute = "logoffURL";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ListAvailableUrlAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string ListAvailableUrl
        {
            // All four URLs are required and have no default, so each must appear in configuration
            // or the section fails on load.
            get { return (string) base[ListAvailableUrlAttribute]; }
            set { base[ListAvailableUrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LaunchUrlAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LaunchUrl
        {
            // Required, with no default.
            get { return (string) base[LaunchUrlAttribute]; }
            set { base[LaunchUrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(DisconnectUrlAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string DisconnectUrl
        {
            // Required, with no default.
            get { return (string) base[DisconnectUrlAttribute]; }
            set { base[DisconnectUrlAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LogoffUrlAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LogoffUrl
        {
            // Required, with no default. It shares the "logoffURL" attribute name with AuthManager
            // but is read from this element.
            get { return (string) base[LogoffUrlAttribute]; }
            set { base[LogoffUrlAttribute] = value; }
        }
    }
}
