namespace Obrotro.DeliveryServices.Authentication.Kerberos
{
    using System;
    using System.Runtime.ConstrainedExecution;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Configuration;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Native;
    using Obrotro.DeliveryServices.Security;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;

    /// <summary>
    /// An authenticator that uses Kerberos for validation
    /// </summary>
    public class KerberosAuthenticator : IKerberosAuthenticator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KerberosAuthenticator"/> class.
        /// </summary>
        /// <param name="kerberosSettings">
        /// The kerberos Settings.
        /// </param>
        /// <param name="authenticationSettings">Authentication Settings.</param>
        public KerberosAuthenticator(KerberosSettings kerberosSettings = null, AuthenticationSettings authenticationSettings = null)
        {
            // When no settings are supplied, DomainHint is null, whereas the parser's fallback
            // uses an empty string.
            this.Settings = kerberosSettings ?? new KerberosSettings
            {
                DomainHint = null
            };

            // HideAccountErrors comes from these settings, so the default settings decide whether
            // account details are masked.
            this.AuthenticationSettings = authenticationSettings ?? AuthenticationSettingsConfigurationParser.DefaultAuthenticationSettings;
        }

        /// <summary>
        /// Gets the Kerberos settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        public KerberosSettings Settings { get; private set; }

        /// <summary>
        /// Gets Authentication Settings.
        /// </summary>
        public AuthenticationSettings AuthenticationSettings { get; private set; }

        /// <summary>
        /// Authenticate a user with a User Principal Name
        /// </summary>
        /// <param name="userPrincipalName">The user principal name.</param>
        /// <param name="clientRealm">The client realm.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the argument userPrincipalName has a null value
        /// </exception>
        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null)
        {
            // Input validation
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException(nameof(userPrincipalName));
            }

            // Native errors from the LSA calls, such as Win32Exception, propagate to the caller
            // unchanged.
            var result = Authenticator.Authenticate(userPrincipalName, clientRealm);
            return this.SecureAuthenticationResult(result);
        }

        /// <summary>
        /// Authenticates a user using a certificate.
        /// </summary>
        /// <param name="userCertificate">The user certificate.</param>
        /// <param name="domainHint">The domain hint.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the provided argument userCertificate has a null value
        /// </exception>
        public AuthenticationResult Authenticate(X509Certificate2 userCertificate, string domainHint = null)
        {
            if (userCertificate == null)
            {
                throw new ArgumentNullException(nameof(userCertificate));
            }

            // The domainHint argument is passed through as given; Settings.DomainHint is not
            // applied here.
            var result = Authenticator.Authenticate(userCertificate, domainHint);
            return this.SecureAuthenticationResult(result);
        }

        /// <summary>
        /// Authenticates a user using a client certificate.
        /// </summary>
        /// <param name="userCertificate">The user certificate.</param>
        /// <param name="domainHint">The domain hint.</param>
        /// <returns>The result of the authentication.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the userCertificate has a null value or if the userCertificate.Certificate has a null value
        /// </exception>
        public AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null)
        {
            if (userCertificate == null || userCertificate.Certificate == null)
            {
                throw new ArgumentNullException(nameof(userCertificate));
            }

            return this.Authenticate(new X509Certificate2(userCertificate.Certificate), domainHint);
        }

        /// <summary>
        /// The instance is modified in place, so only the status is hidden while WindowsErrorCode
        /// keeps the specific reason.
        /// </summary>
        private AuthenticationResult SecureAuthenticationResult(AuthenticationResult result)
        {
            // When HideAccountErrors is set, every non-success result collapses to
            // InvalidCredentials, so callers cannot tell, for example, a disabled account from an
            // expired one.
            if (result.AuthenticationStatus != AuthenticationStatus.Success && this.AuthenticationSettings.HideAccountErrors)
            {
                result.AuthenticationStatus = AuthenticationStatus.InvalidCredentials;
            }
            
            return result;
        }
    }
}
