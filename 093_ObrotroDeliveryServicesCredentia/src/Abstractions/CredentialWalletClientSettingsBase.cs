/*
 * Plain holder of the client endpoint. Both the section and the parser return it as
 * ICredentialWalletClientSettings.
 */
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Abstractions
{
    /// <summary>
    /// Credential wallet client config settings base
    /// </summary>
    public class CredentialWalletClientSettingsBase : ICredentialWalletClientSettings
    {
        /// <summary>
        /// Stays null when the parser finds no matching section.
        /// </summary>
        public IClientEndpoint Endpoint
        {
            get;
            set;
        }
    }
}
