using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces
{
    /// <summary>
    /// The explicit (user name and password) authentication logic that the controllers hold for a
    /// sign-in: its settings, the sign-in itself and the change of an expired password.
    /// </summary>
    public interface IExplicit
    {
        ExplicitSettings Settings { get; }

        string ExpiredUser { get; }

        AuthenticationResult Authenticate(string userName, string domain, string password);

        void PerformDomainRestriction(UserInfo UserInfo);

        ChangePasswordResult ChangeExpiredPassword(string oldPassword, string newPassword);

        ChangePasswordResult ChangePassword(IClaimsPrincipal principal, string oldPassword, string newPassword);
    }
}
