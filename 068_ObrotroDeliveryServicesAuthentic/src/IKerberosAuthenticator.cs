namespace Obrotro.DeliveryServices.Authentication.Kerberos
{
    using System.Security.Cryptography.X509Certificates;
    using System.Web;

    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// Authenticates a user by user principal name or by certificate through Kerberos, directly
    /// (KerberosAuthenticator) or through the delegated Kerberos service (DelegatedKerberosAuthenticator).
    /// </summary>
    public interface IKerberosAuthenticator
    {
        AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null);

        AuthenticationResult Authenticate(X509Certificate2 userCertificate, string domainHint = null);

        AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null);
    }
}
