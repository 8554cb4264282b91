namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated
{
    using System.ServiceModel;

    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// The contract of the delegated Kerberos authentication service; client and service use the
    /// same namespace.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/Kerberos/DelegatedAuthenticator")]
    public interface IDelegatedKerberosAuthenticator
    {
        [OperationContract]
        AuthenticationResult Authenticate(string userPrincipalName, string clientRealm);

        [OperationContract]
        AuthenticationResult AuthenticateCertificate(byte[] userCertificate);
    }
}
