using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class PluginAssistant : ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";
        private const string UpgradeAtLoginAttribute = "upgradeAtLogin";
        private const string Win32Attribute = "win32";
        private const string MacOSAttribute = "macOS";
        private const string HTML5Attribute = "html5";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, DefaultValue = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool Enabled
        {
            // Defaults to true.
            get { return (bool)base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UpgradeAtLoginAttribute, IsRequired = true, DefaultValue = false)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool UpgradeAtLogin
        {
            // Defaults to false.
            get { return (bool)base[UpgradeAtLoginAttribute]; }
            set { base[UpgradeAtLoginAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(Win32Attribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public Win32 Win32
        {
            // Nested required element.
            get { return (Win32)base[Win32Attribute]; }
            set { base[Win32Attribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(MacOSAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public MacOS MacOS
        {
            // Nested required element.
            get { return (MacOS)base[MacOSAttribute]; }
            set { base[MacOSAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(HTML5Attribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public HTML5 HTML5
        {
            // Nested required element, so HTML5 is never null after load.
            get { return (HTML5)base[HTML5Attribute]; }
            set { base[HTML5Attribute] = value; }
        }
    }
}
