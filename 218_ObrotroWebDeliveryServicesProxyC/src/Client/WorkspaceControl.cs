using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class WorkspaceControl : ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";
        private const string AutoReconnectAtLogonAttribute = "autoReconnectAtLogon";
        private const string LogoffActionAttribute = "logoffAction";
        private const string ShowReconnectButtonAttribute = "showReconnectButton";
        private const string ShowDisconnectButtonAttribute = "showDisconnectButton";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool Enabled
        {
            // Required. None of this element's attributes has a default.
            get { return (bool)base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(AutoReconnectAtLogonAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool AutoreconnectAtLogon
        {
            // The attribute is spelled "autoReconnectAtLogon", while the property name uses a
            // lowercase c.
            get { return (bool)base[AutoReconnectAtLogonAttribute]; }
            set { base[AutoReconnectAtLogonAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LogoffActionAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LogoffAction
        {
            // Free text with no validator, so any string is accepted.
            get { return (string)base[LogoffActionAttribute]; }
            set { base[LogoffActionAttribute] = value; }
        }

        /// <summary>
        /// Show Reconnect Session button in Workspace control menu
        /// </summary>
        [ConfigurationProperty(ShowReconnectButtonAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool ShowReconnectButton
        {
            // Required, with no default.
            get { return (bool)base[ShowReconnectButtonAttribute]; }
            set { base[ShowReconnectButtonAttribute] = value; }
        }

        /// <summary>
        /// Show Disconnect Session button in Workspace control menu
        /// </summary>
        [ConfigurationProperty(ShowDisconnectButtonAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool ShowDisconnectButton
        {
            // Required, with no default.
            get { return (bool)base[ShowDisconnectButtonAttribute]; }
            set { base[ShowDisconnectButtonAttribute] = value; }
        }
    }
}
