using System.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration
{
    /// <summary>
    /// Configuration for the ConfigurationReplication client. Allows a client to be configured from app.config or web.config.
    /// </summary>
    public class ConfigurationReplicationClientSettingsConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Created on first read and then cached, so later changes to ClientEndpoint are not
        /// reflected.
        /// </summary>
        private IConfigurationReplicationClientSettings clientSettings;

        /// <summary>
        /// Must match the attribute name used in the application configuration file.
        /// </summary>
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        ///  The settings for the configuration replication client.
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }

        /// <summary>
        /// Creates a collection of configuration replication client settings from the current configuration section
        /// </summary>
        public IConfigurationReplicationClientSettings ConfigurationReplicationClientSettings
        {
            get
            {
                if (clientSettings == null)
                {
                    // ClientEndpoint is required, so configuration loading fails before this point
                    // if the element is missing.
                    clientSettings = new ConfigurationReplicationClientSettingsBase
                    {
                        Endpoint = ClientEndpoint.ClientEndpoint
                    };
                }

                return clientSettings;
            }
        }

        
    }
}
