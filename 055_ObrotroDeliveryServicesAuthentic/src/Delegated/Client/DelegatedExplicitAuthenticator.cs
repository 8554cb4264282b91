/*
 * Authenticates users and changes passwords by forwarding each call to a remote WCF service
 * described by IDelegatedExplicitAuthenticator, so callers see only IExplicitAuthenticator. Each
 * call obtains a proxy for the configured endpoint, makes one request, closes the proxy and
 * returns the service's result. A WCF fault is traced and turned into a failed result carrying the
 * caller's UserInfo. Any other exception propagates, and in either case a proxy left unclosed is
 * aborted.
 */
using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Client
{
    public class DelegatedExplicitAuthenticator 
        : ClientProxyBase<DelegatedExplicitAuthenticationClientSettings, IDelegatedExplicitAuthenticator>, IExplicitAuthenticator
    {
        public DelegatedExplicitAuthenticator(DelegatedExplicitAuthenticationClientSettings clientSettings) 
            : base(clientSettings)
        {
            // This check runs only after the base constructor, which has already been given the
            // same argument, null included.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }                
        }

        protected override ClientBase<IDelegatedExplicitAuthenticator> CreateClient(IClientEndpoint endpoint)
        {
            // Builds the proxy from the endpoint's binding and URI; the casts in both operations
            // expect a proxy of exactly this type and throw InvalidCastException otherwise.
            return new DelegatedExplicitAuthenticationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        #region IExplicitAuthenticator Members

        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            DelegatedExplicitAuthenticationClientProxy client = null;
            try
            {
                client = (DelegatedExplicitAuthenticationClientProxy)GetClientProxy(ClientSettings.Endpoint);
                AuthenticationResult authenticationResult = client.Authenticate(userInfo, obtainExpiryInformation);
                // Close runs only after a successful reply; if Close itself throws, the return is
                // skipped and the finally block sees a state other than Closed.
                client.Close();
                return authenticationResult;
            }
            catch (FaultException ex)
            {
                // Only FaultException is handled here: timeouts and other communication errors
                // reach the caller after the finally block runs.
                ExplicitTracer.Tracer.WriteError("Delegated Authentication Client: The following WCF fault occured during Authenticate: {0}",
                    ex);
                return
                    new AuthenticationResult()
                    {
                        AuthenticationStatus = AuthenticationStatus.Failed,
                        UserInfo = userInfo
                    };
            }
            finally
            {
                // State is Closed only when Close succeeded; a proxy faulted by an exception or a
                // failed Close cannot be closed cleanly, so Abort releases it instead.
                if (client != null && client.State != CommunicationState.Closed)
                {
                    // We should not get here, but if our client proxy is in a faulted state we need to clean up WCF resources.
                    client.Abort();
                }

            }
        }

        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            DelegatedExplicitAuthenticationClientProxy client = null;
            try
            {
                client = (DelegatedExplicitAuthenticationClientProxy)GetClientProxy(ClientSettings.Endpoint);
                ChangePasswordResult changePasswordResult = client.ChangePassword(userInfo, oldPassword, newPassword);
                client.Close();
                return changePasswordResult;
            }
            catch (FaultException ex)
            {
                ExplicitTracer.Tracer.WriteError("Delegated Authentication Client: The following WCF fault occured during ChangePassword: {0}",
                    ex);

                // Any fault maps to FailedChangePassword, whatever specific status the service
                // might have reported, and echoes the caller's UserInfo.
                return
                    new ChangePasswordResult()
                    {
                        ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword,
                        UserInfo = userInfo,
                    };

            }
            finally
            {
                if (client != null && client.State != CommunicationState.Closed)
                {
                    // We should not get here, but if our client proxy is in a faulted state we need to clean up WCF resources.
                    client.Abort();
                }

            }
        }
        #endregion
    }
}
