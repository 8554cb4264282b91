/*
 * Configuration section holding the enabled flag and the client endpoint element. It turns them
 * into a settings object once per section instance and returns that same object on every later
 * read.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration 
{
    using System.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    public class SubscriptionsStoreClientConfigSection : ConfigurationSection 
    {
        private const string EndpointPropertyName = "clientEndpoint";
        private const string EnabledPropertyName = "enabled";

        /// <summary>
        /// Filled on the first read of SubscriptionsStoreClientSettings, so later changes to
        /// Enabled or ClientEndpoint do not show up in the cached settings.
        /// </summary>
        private ISubscriptionsStoreClientSettings clientSettings;
        
        /// <summary>
        /// A required attribute with a default of true; the indexer returns an object, hence the
        /// cast to bool.
        /// </summary>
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

        public ISubscriptionsStoreClientSettings SubscriptionsStoreClientSettings
        {
            get
            {
                // The ?? with assignment builds the settings on first access from the current
                // Enabled value and the endpoint element's ClientEndpoint, then returns the cached
                // instance afterwards.
                return this.clientSettings 
                    ?? (this.clientSettings 
                       = new SubscriptionsStoreClientSettingsBase { 
                            Enabled = this.Enabled, 
                            Endpoint = this.ClientEndpoint.ClientEndpoint,
                        }
                   );
            }
        }
    }
}
