/*
 * Holds the action ID string that marks a change of authentication method.
 */
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationMethodActionIds
    {
        public const string AuthenticationMethodChangingActionId = "AuthenticationMethodChangingActionId";
    }
}
