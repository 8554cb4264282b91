using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class Win32 : ConfigurationElement
    {
        private const string PathAttribute = "path";        

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PathAttribute, IsRequired = true, DefaultValue = "")]        
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string Path
        {
            // Required, but defaults to empty, so "" is a possible value.
            get { return (string)base[PathAttribute]; }
            set { base[PathAttribute] = value; }
        }
    }
}
