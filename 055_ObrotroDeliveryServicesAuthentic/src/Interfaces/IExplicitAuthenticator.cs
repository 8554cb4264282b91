/*
 * Abstracts authentication and password change; DelegatedExplicitAuthenticator implements both by
 * forwarding them to a WCF service.
 */
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    public interface IExplicitAuthenticator
    {
        AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation);
        ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword);
    }
}
