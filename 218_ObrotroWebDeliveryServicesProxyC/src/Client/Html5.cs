using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element for Html5
    /// </summary>
    public class HTML5 : ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";
        private const string PlatformsAttribute = "platforms";
        private const string LaunchURLAttribute = "launchURL";
        private const string PrefrencesAttribute = "preferences";
        private const string SingleTabLaunchAttribute = "singleTabLaunch";

        /// <summary>
        /// Configuration element -  "Always", "Fallback" or "Never". 
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired=true, DefaultValue="Fallback")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Enabled
        {
            // A string, not a bool, defaulting to "Fallback". Other values are not rejected here.
            get { return (string)base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value; }
        }

        /// <summary>
        /// Configuration element. Supported: "Windows", "MacOSX", "ChromeOS", all platforms "*"; multiple platforms: ["Windows", "MacOSX"]
        /// </summary>
        [ConfigurationProperty(PlatformsAttribute, IsRequired=false, DefaultValue="")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Platforms
        {
            // Optional, defaulting to empty. The format is parsed by the code that reads it.
            get { return (string)base[PlatformsAttribute]; }
            set { base[PlatformsAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(LaunchURLAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string LaunchURL
        {
            // Required, but defaults to empty.
            get { return (string)base[LaunchURLAttribute]; }
            set { base[LaunchURLAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PrefrencesAttribute, IsRequired = false, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Prefrences
        {
            // The attribute is "preferences", while the property keeps the name Prefrences.
            // Callers must use the property name as it stands.
            get { return (string)base[PrefrencesAttribute]; }
            set { base[PrefrencesAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(SingleTabLaunchAttribute, IsRequired = false, DefaultValue = false)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool SingleTabLaunch
        {
            // Defaults to false.
            get { return (bool)base[SingleTabLaunchAttribute]; }
            set { base[SingleTabLaunchAttribute] = value; }
        }    

    }
}
