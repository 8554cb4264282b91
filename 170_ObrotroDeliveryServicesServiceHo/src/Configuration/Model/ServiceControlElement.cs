/*
 * Configuration element for one hosted service control. It has a required name used as its key, an
 * enabled flag defaulting to true, an integer order defaulting to 0 and a required WCF endpoint
 * element. ServiceControlSettings copies these into a ServiceControlSettings object, taking the
 * endpoint from the element's Endpoint property.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    /// <summary>
    /// One service control: &lt;serviceControl name="…" enabled="true" order="1"&gt;&lt;endpoint …/&gt;&lt;/serviceControl&gt;.
    /// </summary>
    public class ServiceControlElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";

        private const string EnabledPropertyName = "enabled";

        private const string OrderPropertyName = "order";

        private const string EndpointPropertyName = "endpoint";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(EnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        /// <summary>
        /// Defaults to 0 when left out. The value is copied as is, so every element without an
        /// order shares 0.
        /// </summary>
        [ConfigurationProperty(OrderPropertyName, IsRequired = false, DefaultValue = 0)]
        public int Order
        {
            get { return (int)this[OrderPropertyName]; }
            set { this[OrderPropertyName] = value; }
        }

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public EndpointElement EndpointSettings
        {
            get { return (EndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }

        /// <summary>
        /// Name, Enabled and Order are copied directly. The endpoint is whatever
        /// EndpointSettings.Endpoint returns, with no conversion here.
        /// </summary>
        public ServiceControlSettings ServiceControlSettings
        {
            get
            {
                return new ServiceControlSettings
                       {
                           Name = Name,
                           Enabled = Enabled,
                           Order = Order,
                           Endpoint = EndpointSettings.Endpoint
                       };
            }
        }
    }
}
