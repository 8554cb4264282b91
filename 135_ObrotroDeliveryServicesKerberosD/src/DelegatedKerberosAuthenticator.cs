using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Kerberos.Configuration;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
using Obrotro.DeliveryServices.Kerberos.Delegated.Server.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server
{
    /// <summary>
    /// An implementation of IKerberosAuthenticator that can be used in a WCF context
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DelegatedKerberosAuthenticator : IDelegatedKerberosAuthenticator, IWcfServiceControl
    {
        /// <summary>
        /// The "Name" of the Service Control as defined in the Authentication Service configuration
        /// </summary>
        public const string ServiceSettingsName = "kerberosAuthentication";

        /// <summary>
        /// Create a KerberosAuthenticator with the given settings 
        /// </summary>
        /// <param name="authenticationSettings"></param>
        /// <param name="kerberosSettings"></param>
        /// <param name="serviceControlsSettings">
        /// The collection of service controls that have been loaded in its Authentication Service Configuration
        /// </param>
        /// <exception cref="ArgumentNullException">A null collection of service controls was given</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// No ServiceControl could be found in the given collection
        /// </exception>
        public DelegatedKerberosAuthenticator(AuthenticationSettings authenticationSettings, KerberosSettings kerberosSettings, IEnumerable<ServiceControlSettings> serviceControlsSettings)
        {
            // Validated before the lookup below, because FirstOrDefault would throw on a null
            // sequence with a less specific exception.
            if (serviceControlsSettings == null) throw new ArgumentNullException("serviceControlsSettings");

            // The first entry named exactly "kerberosAuthentication" wins; the comparison is
            // ordinal and case-sensitive, and later duplicates are ignored. An entry with a null
            // Name makes this throw.
            ServiceControlSettings settings = serviceControlsSettings.FirstOrDefault(s => s.Name.Equals(ServiceSettingsName));
            if (settings == null) throw new ArgumentOutOfRangeException("serviceControlsSettings");

            Settings = settings;
            // The authenticator receives the settings as passed in, so it may see nulls even
            // though the properties below get defaults.
            Authenticator = new KerberosAuthenticator(kerberosSettings, authenticationSettings);
            // With no authentication settings, logging defaults to Off, so the switch statements
            // in the Authenticate methods write no attempt entries.
            AuthenticationSettings =   authenticationSettings ?? new AuthenticationSettings { LoggingLevel = AuthenticationSettings.LogLevel.Off };
            // With no Kerberos settings, certificate checks receive an empty domain hint rather
            // than null, and the logger reports an empty realm as "<unknown>".
            KerberosSettings = kerberosSettings ?? new KerberosSettings { DomainHint = string.Empty };
        }

        /// <summary>
        /// This method asserts the caller's permission to perform this operation
        /// </summary>
        /// <remarks>
        /// If overriding this method it must throw a SecurityPermission exception if not authorized.
        /// <seealso cref="AuthorizationManagerBase.DemandAuthorizationObject"/>
        /// </remarks>
        protected virtual void Authorize()
        {
            // AccessRole is only assigned in OnServiceHostCreated when the endpoint is enabled;
            // before that, or when disabled, it is null here and in the Demand call.
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            // Demand is expected to throw when the caller lacks the role, which stops the
            // operation before any input is read.
            AccessRole.Demand();
        }

        /// <summary>
        /// The service control settings 
        /// </summary>
        public ServiceControlSettings Settings { get; protected set; }

        /// <summary>
        /// Invoked when the service control is created
        /// </summary>
        public virtual void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticator.OnCreated");

            if (serviceControlSettings == null)
            {
                return;
            }
            
            // A null argument keeps the settings chosen in the constructor instead of clearing
            // them.
            Settings = serviceControlSettings;
        }

        /// <summary>
        /// Service is stopping and any resource clean up needs to be performed
        /// </summary>
        public virtual void OnStopping()
        {
            KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticator.OnStopping");
        }

        /// <summary>
        /// Invoked when the service host is created and its time to define the service endpoint
        /// </summary>
        /// <param name="host"></param>
        [System.ComponentModel.Localizable(false)]
        public virtual void OnServiceHostCreated(ServiceHost host)
        {
            // Settings must be non-null here; it is dereferenced with no check.
            KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticatorBase.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? "" : " not");
            host.AddServiceEndpoint(typeof(IDelegatedKerberosAuthenticator), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            // Fault details stay off, so exception text from authentication does not reach
            // clients.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            if (Settings.Enabled)
            {
                KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticatorBase.OnServiceHostCreated: Creating Access Role");

                // The endpoint is added even when disabled, but the access role is created only
                // when enabled, so calls then fail in Authorize.
                AccessRole = new Authorizer(Settings.Endpoint, "allowAuthentication");
            }
        }

        /// <summary>
        /// The roles with access
        /// </summary>
        protected Authorizer AccessRole { get; set; }

        /// <summary>
        /// Attempts to Authenticate the given user and domain using Kerberos Delegation
        /// </summary>
        /// <param name="userPrincipalName">
        /// The user principal name to authenticate.
        /// This parameter may not be null and must contain a value
        /// </param>
        /// <param name="clientRealm">
        /// The client's Realm. The domain of this realm is used to qualify the domain of the userPrincipalName if it
        /// does not already contain one.
        /// </param>
        /// <exception cref="ArgumentNullException">A null value was given for the userPrincipalName string</exception>
        /// <exception cref="ArgumentNullException">An empty string was given for the userPrincipalName string</exception>
        /// <returns>An AuthenticationResult object containing the status of the authentication attempt</returns>
        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm)
        {
            // Authorization comes before argument validation, so an unauthorized caller gets no
            // feedback about its arguments.
            Authorize();

            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException("userPrincipalName");
            } 

            // The counter spans the whole attempt, including the time spent logging and handling
            // exceptions.
            using (DelegatedKerberosAuthenticateCounter counter = new DelegatedKerberosAuthenticateCounter())
            {
                    AuthenticationResult result;
                    try
                    {
                        KerberosTracer.Tracer.WriteVerbose("Authentication Attempt for user: {0}", userPrincipalName);

                        // Any exception from here down, including one from the loggers, is caught
                        // below and turned into an UnexpectedError result instead of a fault.
                        result = Authenticator.Authenticate(userPrincipalName, clientRealm);

                        KerberosTracer.Tracer.WriteVerbose("Authentication Result was: {0}", result.AuthenticationStatus);

                        // Success logs every attempt and Failure logs only unsuccessful ones; any
                        // other level, including Off, logs nothing.
                        switch (AuthenticationSettings.LoggingLevel)
                        {
                            case AuthenticationSettings.LogLevel.Success:
                                KerberosLogger.AuthenticationAttempt(userPrincipalName, clientRealm, result);
                                break;
                            case AuthenticationSettings.LogLevel.Failure:
                                if (!result.IsSuccess())
                                {
                                    KerberosLogger.AuthenticationAttempt(userPrincipalName, clientRealm, result);
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        KerberosLogger.AuthenticationThrewException(userPrincipalName, clientRealm, e);
                        // The result echoes the requested name so the caller can match the failure
                        // to its request.
                        result = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.UnexpectedError, UserInfo = new UserInfo { UserIdentity = userPrincipalName } };
                    }
                    
                    return result;
            }
        }

        /// <summary>
        /// The KerberosAuthenticator
        /// </summary>
        protected IKerberosAuthenticator Authenticator { get; set; }

        /// <summary>
        /// The AuthenticationSettings
        /// </summary>
        protected AuthenticationSettings AuthenticationSettings { get; set; }

        /// <summary>
        /// The KerberosSettings
        /// </summary>
        protected KerberosSettings KerberosSettings { get; set; }

        /// <summary>
        /// Attempts to Authenticate the given user using Kerberos Delegation
        /// </summary>
        /// <param name="userCertificate">
        /// A pkix the user certificate
        /// </param>
        /// <exception cref="ArgumentNullException">A null value was given as the user certificate</exception>
        /// <returns>An AuthenticationResult object containing the status of the authentication attempt</returns>
        public AuthenticationResult AuthenticateCertificate(byte[] userCertificate)
        {
            Authorize();

            // An empty array is rejected the same way as null, using ArgumentNullException for
            // both.
            if (userCertificate == null || userCertificate.Length == 0)
            {
                throw new ArgumentNullException("userCertificate");
            }

            using (DelegatedKerberosAuthenticateCounter counter = new DelegatedKerberosAuthenticateCounter())
            {
                try
                {
                    // Parsing the bytes can throw on malformed data; that is caught below and
                    // reported as UnexpectedError. Disposal releases the certificate's native
                    // handle.
                    using (System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(userCertificate))
                    {
                        KerberosTracer.Tracer.WriteVerbose("Authentication Attempt for certificate with subject name: {0}", certificate.SubjectName.ToString());
                        
                        // Certificates carry no realm, so the configured domain hint takes the
                        // place of the client realm.
                        var result = Authenticator.Authenticate(certificate, KerberosSettings.DomainHint);
                        
                        KerberosTracer.Tracer.WriteVerbose("Authentication Result was: {0}", result.AuthenticationStatus);

                        switch (AuthenticationSettings.LoggingLevel)
                        {
                            case AuthenticationSettings.LogLevel.Success:
                                KerberosLogger.AuthenticationAttempt(certificate.SubjectName.Name, KerberosSettings.DomainHint, result);
                                break;
                            case AuthenticationSettings.LogLevel.Failure:
                                if (!result.IsSuccess())
                                {
                                    KerberosLogger.AuthenticationAttempt(certificate.SubjectName.Name, KerberosSettings.DomainHint, result);
                                }
                                break;
                            default:
                                break;
                        }

                        return result;
                    }
                }
                catch (Exception e)
                {
                    // No user is logged because the certificate may not have parsed; the logger
                    // shows "<unknown>".
                    KerberosLogger.AuthenticationThrewException(null, KerberosSettings.DomainHint, e);
                    // An empty UserInfo is returned because no identity is known here.
                    return new AuthenticationResult {AuthenticationStatus = AuthenticationStatus.UnexpectedError, UserInfo = new UserInfo()};
                }
            }
        }
    }
}
