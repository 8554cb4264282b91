using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Interfaces
{
    /// <summary>
    /// Credential wallet client config settings
    /// </summary>
    public interface ICredentialWalletClientSettings
    {
        /// <summary>
        /// Read-only here, so consumers cannot replace the endpoint through this interface.
        /// </summary>
        IClientEndpoint Endpoint
        {
            get;
        }
    }
}
