using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element for UI Views
    /// </summary>
    public class UiViews : ConfigurationElement
    {
        private const string ShowDesktopsViewAttribute = "showDesktopsView";
        private const string ShowAppsViewAttribute = "showAppsView";
        private const string DefaultViewAttribute = "defaultView";

        /// <summary>
        /// Desktops value for DefaultView property
        /// </summary>
        public const string DESKTOPS_VIEW = "desktops";
        /// <summary>
        /// Apps value for DefaultView property
        /// </summary>
        public const string APPS_VIEW = "apps";

        /// <summary>
        /// Show/Hide Virtual Desktops View
        /// </summary>
        [ConfigurationProperty(ShowDesktopsViewAttribute, IsRequired = true, DefaultValue = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool ShowDesktopsView
        {
            get {                                 
                    // Defaults to true.
                    return (bool)base[ShowDesktopsViewAttribute]; 
            }
            set {                              
                 base[ShowDesktopsViewAttribute] = value; 
            }
        }

        /// <summary>
        ///  Show/Hide Application View
        /// </summary>
        [ConfigurationProperty(ShowAppsViewAttribute, IsRequired = true, DefaultValue = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool ShowAppsView
        {
            // Defaults to true. Nothing here stops both views from being turned off.
            get { return (bool)base[ShowAppsViewAttribute]; }
            set { base[ShowAppsViewAttribute] = value; }
        }

        /// <summary>
        ///  Default View
        /// </summary>
        [ConfigurationProperty(DefaultViewAttribute, IsRequired = true, DefaultValue = DESKTOPS_VIEW)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string DefaultView
        {
            // Defaults to DESKTOPS_VIEW. The value is not checked against DESKTOPS_VIEW or
            // APPS_VIEW.
            get { return (string)base[DefaultViewAttribute]; }
            set { base[DefaultViewAttribute] = value; }
        }

    }
}
