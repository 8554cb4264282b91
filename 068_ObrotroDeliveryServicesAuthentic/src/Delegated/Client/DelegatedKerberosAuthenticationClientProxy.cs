namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// Class that acts as a proxy for the delegated Kerberos authenticator service client
    /// </summary>
    public class DelegatedKerberosAuthenticationClientProxy : ClientBase<IDelegatedKerberosAuthenticator>, IDelegatedKerberosAuthenticator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedKerberosAuthenticationClientProxy"/> class.
        /// </summary>
        public DelegatedKerberosAuthenticationClientProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedKerberosAuthenticationClientProxy"/> class using custom binding and endpoint address.
        /// </summary>
        /// <param name="binding">The custom binding.</param>
        /// <param name="endpointAddress">The custom endpoint address.</param>
        public DelegatedKerberosAuthenticationClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        /// <summary>
        /// Authenticates the specified user principal name.
        /// </summary>
        /// <param name="userPrincipalName">The user principal name.</param>
        /// <param name="clientRealm">The client realm.</param>
        /// <returns>The result of the authentication.</returns>
        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm)
        {
            // Channel faults surface to the caller as exceptions; this proxy neither catches them
            // nor closes the channel.
            return this.Channel.Authenticate(userPrincipalName, clientRealm);
        }

        /// <summary>
        /// Authenticates the user credentials.
        /// </summary>
        /// <param name="userCertificate">The user certificate.</param>
        /// <returns>The result of the authentication.</returns>
        public AuthenticationResult AuthenticateCertificate(byte[] userCertificate)
        {
            // Only the raw encoded certificate bytes go over the wire; no domain hint is part of
            // this contract.
            return this.Channel.AuthenticateCertificate(userCertificate);
        }
    }
}
