using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class ResourcesService : ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string UrlAttribute = "url";

        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string PersistentIconCacheAttribute = "persistentIconCacheEnabled";

        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string IcaFileCacheExpiryAttribute = "icaFileCacheExpiry";

        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string IconSizeAttribute = "iconSize";

        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string ShowDesktopViewerAttribute = "showDesktopViewer";

        /// <summary>
        /// Backing field for Url. Once set, it takes precedence over the configured value.
        /// </summary>
        private string _url; 
        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UrlAttribute, IsRequired = false, DefaultValue = null)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Url
        {
            // The first read takes the configured value and keeps it in the field. The setter
            // changes only this in-memory value and never writes back to the configuration
            // element. A null configured value is read again on each call.
            get { return _url ?? (_url = (string) base[UrlAttribute]); }
            set { _url = value;  }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PersistentIconCacheAttribute, IsRequired = true, DefaultValue = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool PersistentIconCacheEnabled
        {
            // Defaults to true when the attribute is omitted.
            get { return (bool) base[PersistentIconCacheAttribute]; }
            set { base[PersistentIconCacheAttribute] = value; }
        }


        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(IcaFileCacheExpiryAttribute, IsRequired = true, DefaultValue = 60)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public int IcaFileCacheExpiry
        {
            // Whole number with a default of 60. Its unit is up to the code that reads it.
            get { return (int) base[IcaFileCacheExpiryAttribute]; }
            set { base[IcaFileCacheExpiryAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(IconSizeAttribute, IsRequired = true, DefaultValue = 48)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public int IconSize
        {
            // Defaults to 48. There is no range validator, so zero or negative values are
            // accepted.
            get { return (int) base[IconSizeAttribute]; }
            set { base[IconSizeAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ShowDesktopViewerAttribute, IsRequired = true, DefaultValue = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool ShowDesktopViewer
        {
            // Defaults to true.
            get { return (bool)base[ShowDesktopViewerAttribute]; }
            set { base[ShowDesktopViewerAttribute] = value; }
        }
    }
}
