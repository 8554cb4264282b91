using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class StoreProxy : System.Configuration.ConfigurationElement
    {
        private const string ResourcesProxyAttribtue = "resourcesProxy";
        private const string SessionsProxyAttribtue = "sessionsProxy";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ResourcesProxyAttribtue, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public ResourcesProxy ResourcesProxy
        {
            // Required, so it is present after load.
            get { return (ResourcesProxy) base[ResourcesProxyAttribtue]; }
            set { base[ResourcesProxyAttribtue] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(SessionsProxyAttribtue, IsRequired = false)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public SessionsProxy SessionsProxy
        {
            // Optional. When the element is absent, the configuration system supplies an element
            // with default values.
            get { return (SessionsProxy) base[SessionsProxyAttribtue]; }
            set { base[SessionsProxyAttribtue] = value; }
        }
    }
}
