/*
 * Reads the required clientEndpoint element from a .NET configuration section and exposes it as
 * credential wallet client settings. The settings object is built on the first read of
 * CredentialWalletClientSettings and kept in a field, so later reads return that same instance.
 */
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration;
using System.Configuration;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration
{
    /// <summary>
    /// Credential wallet client config settings
    /// </summary>
    public class CredentialWalletClientSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// Holds the built settings and stays null until the first read.
        /// </summary>
        private ICredentialWalletClientSettings clientSettings;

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

        public ICredentialWalletClientSettings CredentialWalletClientSettings
        {
            get
            {
                // Because of this cache, a ClientEndpoint assigned after the first read does not
                // change the returned settings.
                if (this.clientSettings == null)
                {
                    this.clientSettings = new CredentialWalletClientSettingsBase
                    {
                        Endpoint = this.ClientEndpoint.ClientEndpoint
                    };
                }

                return this.clientSettings;
            }
        }
    }
}
