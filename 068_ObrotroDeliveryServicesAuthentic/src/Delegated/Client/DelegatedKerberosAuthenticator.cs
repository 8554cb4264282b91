namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client
{
    using System;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
    using Obrotro.DeliveryServices.Security;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;

    /// <summary>
    /// Class that allows delegated kerberos authentication
    /// </summary>
    public class DelegatedKerberosAuthenticator : ClientProxyBase<DelegatedKerberosAuthenticationClientSettings, IDelegatedKerberosAuthenticator>, IKerberosAuthenticator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:DelegatedKerberosAuthenticator"/> class.
        /// </summary>
        /// <param name="clientSettings">
        /// The client settings.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the client settings have a null value
        /// </exception>
        public DelegatedKerberosAuthenticator(DelegatedKerberosAuthenticationClientSettings clientSettings)
            : base(clientSettings)
        {
            // Runs only after the base constructor has already received the settings, so the base
            // sees a null value before this check can reject it.
            if (clientSettings == null)
            {
                throw new ArgumentNullException(nameof(clientSettings));
            }
        }

        /// <summary>
        /// Creates a service client.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns>A service client.</returns>
        protected override ClientBase<IDelegatedKerberosAuthenticator> CreateClient(Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.IClientEndpoint endpoint)
        {
            // Create the Authentication Service client
            return new DelegatedKerberosAuthenticationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        /// <summary>
        /// Authenticates the specified use principal name using delegated Kerberos authentication.
        /// </summary>
        /// <param name="userPrincipalName">The user principal name.</param>
        /// <param name="clientRealm">The client realm.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the argument userPrincipalName has a null value
        /// </exception>
        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null)
        {
            // Null and empty names are both rejected, and both surface as ArgumentNullException.
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException(nameof(userPrincipalName));
            }

            // Declared outside the try block so that the finally block can abort a proxy that was
            // created but never closed.
            DelegatedKerberosAuthenticationClientProxy clientProxy = null;

            try
            {
                // Create the Authentication Service Client
                clientProxy = (DelegatedKerberosAuthenticationClientProxy)this.GetClientProxy(this.ClientSettings.Endpoint);

                // Call the Authenticate service method
                AuthenticationResult authResult = clientProxy.Authenticate(userPrincipalName, clientRealm);

                // Close happens only on the success path; if the call or Close throws, the proxy
                // is left unclosed and finally aborts it.
                clientProxy.Close();

                return authResult;
            }
            catch (FaultException wcfEx)
            {
                // Send the error to the log
                KerberosTracer.Tracer.WriteError("Delegated Kerberos Authentication Client: The following WCF fault occured during Authenticate: {0}", wcfEx);

                // A WCF fault is reported as invalid credentials and echoes the requested name;
                // any other exception type propagates to the caller.
                AuthenticationResult authResult = new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.InvalidCredentials,
                    UserInfo = new UserInfo
                    {
                        UserIdentity = userPrincipalName
                    }
                };

                return authResult;
            }
            finally
            {
                // Abort the channel if necessary
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    // Abort runs for any proxy that did not reach Closed, including proxies that
                    // are Faulted, so the channel is never leaked.
                    clientProxy.Abort();
                }
            }
        }

        /// <summary>
        /// Authenticate a user using as certificate using delegated Kerberos authentication.
        /// </summary>
        /// <param name="userCertificate">The user certificate.</param>
        /// <param name="domainHint">The domain hint.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the certificate has a null value</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The user certificate provided is missing raw data.</exception>
        public AuthenticationResult Authenticate(X509Certificate2 userCertificate, string domainHint = null)
        {
            // The domainHint parameter is accepted on this overload but is not forwarded to the
            // service.
            if (userCertificate == null)
            {
                throw new ArgumentNullException(nameof(userCertificate));
            }

            var rawData = userCertificate.RawData;
            // An empty encoding is rejected locally, before any service call is made.
            if (rawData == null || rawData.Length == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(userCertificate));
            }

            DelegatedKerberosAuthenticationClientProxy clientProxy = null;

            try
            {
                // Create the Authentication Service Client
                clientProxy = (DelegatedKerberosAuthenticationClientProxy)this.GetClientProxy(this.ClientSettings.Endpoint);

                // Call the Authenticate service method
                AuthenticationResult authResult = clientProxy.AuthenticateCertificate(rawData);

                clientProxy.Close();

                return authResult;
            }
            catch (FaultException wcfEx)
            {
                // Send the error to the log
                KerberosTracer.Tracer.WriteError("Delegated Kerberos Authentication Client: The following WCF fault occured during Authenticate: {0}", wcfEx);

                // Unlike the name overload, this fault result carries an empty UserInfo, because
                // no user identity is known at this point.
                var authResult = new AuthenticationResult()
                {
                    AuthenticationStatus = AuthenticationStatus.InvalidCredentials,
                    UserInfo = new UserInfo()
                };
                return authResult;
            }
            finally
            {
                // Abort the channel if necessary
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                }
            }
        }

        /// <summary>
        /// Authenticates the specified user certificate by using delegated Kerberos authentication.
        /// </summary>
        /// <param name="userCertificate">The user certificate.</param>
        /// <param name="domainHint">The domain hint.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the provided argument userCertificate has a null value or userCertificate.Certificate has a null value
        /// </exception>
        public AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null)
        {
            if (userCertificate == null || userCertificate.Certificate == null)
            {
                throw new ArgumentNullException(nameof(userCertificate));
            }

            // Wraps the raw bytes of the HTTP client certificate so that the same validation and
            // delegation path is used.
            return this.Authenticate(new X509Certificate2(userCertificate.Certificate), domainHint);
        }
    }
}
