/*
 * Reads the clientEndpoint element of a configuration section and exposes it as a
 * DelegatedExplicitAuthenticationClientSettings object that is built once on first access and then
 * cached.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration
{
    public class DelegatedExplicitAuthenticationClientConfigSection 
        : ConfigurationSection
    {
        DelegatedExplicitAuthenticationClientSettings clientSettings;
        #region Properties

        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// IsRequired makes the configuration system reject a section that lacks this element when
        /// it is loaded.
        /// </summary>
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


        public DelegatedExplicitAuthenticationClientSettings DelegatedExplicitAuthenticationClientSettings
        {
            get
            {
                // Built on the first read and cached, so a later assignment to ClientEndpoint does
                // not change the settings already handed out.
                return clientSettings ?? (clientSettings = new DelegatedExplicitAuthenticationClientSettings()
                {
                    Endpoint = ClientEndpoint.ClientEndpoint
                });
            }
        }
        #endregion

    }
}
