using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    /// <summary>
    /// Base implementation of a WCF client
    /// </summary>
    public abstract class ClientProxyBase<TClientSettings, TChannel>
        where TChannel : class
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientProxyBase&lt;TClientSettings, TChannel&gt;"/> class.
        /// </summary>
        /// <param name="serviceSettings">The service settings.</param>
        protected ClientProxyBase(TClientSettings serviceSettings)
        {
            // Settings are stored as given with no null check; derived classes read them when
            // building clients.
            ClientSettings = serviceSettings;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Gets the client settings.
        /// </summary>
        /// <value>The client settings.</value>
        public TClientSettings ClientSettings { get; private set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates an instance of a client proxy.
        /// </summary>
        /// <param name="endpoint">The endpoint for which to create client.</param>
        /// <returns>
        /// The client object if successful; otherwise null.
        /// </returns>
        protected virtual ClientBase<TChannel> GetClientProxy(IClientEndpoint endpoint)
        {
            // The derived class builds the client first, so the certificate below is applied to
            // whatever instance CreateClient returned.
            var client = CreateClient(endpoint);
            // Mono's WCF does not send the endpoint address's headers.
            if (Type.GetType("Mono.Runtime") != null)
            {
                client.Endpoint.Behaviors.Add(new AddressHeadersBehavior());
            }
            // Only certificate mode attaches a credential; windows and none rely on the binding's
            // own client credential type.
            if (endpoint.AuthenticationMode == AuthenticationMode.certificate)
            {
                // A certificate-mode endpoint with no certificate throws ArgumentNullException
                // here rather than failing later when the channel opens.
                SetClientCertificate(endpoint.ClientCertificate, client);
            }
            return client;
        }

        /// <summary>
        /// Sets the client certificate for a client base.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="clientBase">The client base.</param>
        /// <exception cref="ArgumentNullException"><paramref name="certificate"/> or <paramref name="clientBase"/> is null.</exception>
        protected virtual void SetClientCertificate(X509Certificate2 certificate, ClientBase<TChannel> clientBase)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            if (clientBase == null)
            {
                throw new ArgumentNullException("clientBase");
            }

            clientBase.ClientCredentials.ClientCertificate.Certificate = certificate;
        }

        /// <summary>
        /// Creates an instance of a <see cref="ClientBase{TChannel}"/>
        /// </summary>
        /// <param name="endpoint">The endpoint for which to create client.</param>
        /// <returns>The client object.</returns>
        protected abstract ClientBase<TChannel> CreateClient(IClientEndpoint endpoint);

        #endregion
    }
}
