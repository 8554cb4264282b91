/*
 * Binds the enabled attribute and the clientEndpoint element of a configuration section and turns
 * them into a settings object for the client. The parser casts the section it looks up to this
 * type and reads the settings through the last property, which builds them lazily on first read
 * and then caches them.
 */
using System.Configuration;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration
{
    public class SubscriptionsSynchroniserClientConfigSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "clientEndpoint";
        private const string EnabledPropertyName = "enabled";

        private ISubscriptionsSynchroniserClientSettings clientSettings;

        [ConfigurationProperty(EnabledPropertyName, IsRequired = true, DefaultValue = true)]
        public virtual bool Enabled
        {
            get
            {
                return (bool)this[EnabledPropertyName];
            }
            set
            {
                this[EnabledPropertyName] = value;
            }
        }

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint 
        {
            get 
            {
                return (ClientEndpointElement)this[EndpointPropertyName];
            }
            set 
            {
                this[EndpointPropertyName] = value;
            }
        }

        public ISubscriptionsSynchroniserClientSettings SubscriptionsSynchroniserClientSettings
        {
            get
            {
                // The settings object is built once and reused, so values set through Enabled or
                // ClientEndpoint after the first read never reach it; the endpoint comes from the
                // element's own ClientEndpoint conversion.
                return clientSettings ??
                       (clientSettings =
                        new SubscriptionsSynchroniserClientSettingsBase
                            {
                                Enabled = this.Enabled,
                                Endpoint = this.ClientEndpoint.ClientEndpoint
                            });
            }
        }
   }
}
