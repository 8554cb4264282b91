/*
 * Defines the WCF contract that the delegated authenticator calls remotely. Its operations mirror
 * IExplicitAuthenticator, and the contract namespace and signatures must match on client and
 * service.
 */
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated
{
    [ServiceContract(Namespace = "http://Obrotro/Explicit/DelegatedAuthenticator")]
    public interface IDelegatedExplicitAuthenticator
    {
        [OperationContract]
        AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation);

        [OperationContract]
        Interfaces.ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword);
    }
}
