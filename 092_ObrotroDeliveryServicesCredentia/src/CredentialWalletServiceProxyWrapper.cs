/*
 * Serves the credential wallet contract by running each operation through a short-lived WCF
 * client. Each method gets a client for the configured endpoint, makes the one call and closes the
 * client, then aborts it if it did not close. CreateClient is the override that builds that client
 * from the endpoint's binding and URI. No client is kept between calls, so the methods share only
 * the settings given to the constructor.
 */
using System;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy
{
    /// <summary>
    /// Wraps the CredentialWalletServiceProxy.
    /// </summary>
    public class CredentialWalletServiceProxyWrapper
        : ClientProxyBase<ICredentialWalletClientSettings, ICredentialWalletService>, ICredentialWalletService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialWalletServiceProxyWrapper"/> class.
        /// </summary>
        public CredentialWalletServiceProxyWrapper(ICredentialWalletClientSettings clientSettings)
            : base(clientSettings)
        { }

        /// <summary>
        /// Creates the CredentialWalletServiceProxy with the endpoint configuration.
        /// </summary>
        protected override System.ServiceModel.ClientBase<ICredentialWalletService>
            CreateClient(IClientEndpoint endpoint)
        {
            // The endpoint's URI becomes the EndpointAddress, so the binding and address come from
            // the settings object, not from the application's configuration.
            return new CredentialWalletServiceProxy(endpoint.GetBinding(),
                                                    new System.ServiceModel.EndpointAddress(endpoint.Uri));
        }

        public Credentials Store(byte[] encryptedPassword,
                                 TimeSpan suggestedLifetime)
        {
            // The cast succeeds only when GetClientProxy returns a CredentialWalletServiceProxy,
            // such as the one CreateClient builds. Otherwise an InvalidCastException is thrown
            // before the try block, so there is nothing to abort.
            var proxy = (CredentialWalletServiceProxy)GetClientProxy(this.ClientSettings.Endpoint);
            try
            {
                var credentials = proxy.Store(encryptedPassword, suggestedLifetime);
                proxy.Close();
                return credentials;
            }
            finally
            {
                // This also runs after a successful Close, which leaves the state Closed. Abort
                // runs only when the call or Close threw and left the client open or faulted, and
                // it tears the client down without a further exception.
                if (proxy.State != System.ServiceModel.CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }

        public Credentials Retrieve(byte[] index)
        {
            var proxy = (CredentialWalletServiceProxy)GetClientProxy(this.ClientSettings.Endpoint);
            try
            {
                var credentials = proxy.Retrieve(index);
                proxy.Close();
                return credentials;
            }
            finally
            {
                if (proxy.State != System.ServiceModel.CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }

        public void Delete(byte[] index)
        {
            var proxy = (CredentialWalletServiceProxy)this.GetClientProxy(this.ClientSettings.Endpoint);
            try
            {
                proxy.Delete(index);
                proxy.Close();
            }
            finally
            {
                if (proxy.State != System.ServiceModel.CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }
    }
}
