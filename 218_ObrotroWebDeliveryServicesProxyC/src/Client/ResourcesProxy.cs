using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class ResourcesProxy : System.Configuration.ConfigurationElement
    {
        private const string ListURLAttribute = "listURL";
        private const string UpdatePositionURLAttribute = "updatePositionURL";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ListURLAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string ListURL
        {
            // Required, with an empty default.
            get { return (string)base[ListURLAttribute]; }
            set { base[ListURLAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UpdatePositionURLAttribute, IsRequired = true, DefaultValue = "")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string UpdatePositionURL
        {
            // Required, with an empty default.
            get { return (string)base[UpdatePositionURLAttribute]; }
            set { base[UpdatePositionURLAttribute] = value; }
        }
    }
}
