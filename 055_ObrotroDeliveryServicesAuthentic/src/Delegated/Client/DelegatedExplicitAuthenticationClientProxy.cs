/*
 * Forwards authentication and password-change requests to a remote IDelegatedExplicitAuthenticator
 * service through the WCF channel that ClientBase creates, so callers can use the proxy as the
 * interface itself.
 */
using Obrotro.DeliveryServices.Diagnostics;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Wcf;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Client
{
    public class DelegatedExplicitAuthenticationClientProxy : ClientBase<IDelegatedExplicitAuthenticator>, IDelegatedExplicitAuthenticator
    {
        /// <summary>
        /// Relies on ClientBase to find the endpoint for this contract in the application
        /// configuration.
        /// </summary>
        public DelegatedExplicitAuthenticationClientProxy() : base() { }

        public DelegatedExplicitAuthenticationClientProxy(System.ServiceModel.Channels.Binding binding,
            EndpointAddress endpointAddress)
            : base(binding, endpointAddress) { }

        #region IDelegatedExplicitAuthenticator Members

        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            // Each call is a remote round trip, and communication failures reach the caller as
            // exceptions.
            return Channel.Authenticate(userInfo, obtainExpiryInformation);
        }

        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            // Both passwords are sent to the service exactly as given.
            return Channel.ChangePassword(userInfo, oldPassword, newPassword);
        }

        #endregion
    }
}
