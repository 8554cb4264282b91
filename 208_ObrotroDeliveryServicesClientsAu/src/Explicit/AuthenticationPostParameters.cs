/*
 * String constants naming the form fields and button identifiers used in explicit forms
 * authentication: user credentials, the state context, the three password change fields, and the
 * login and change password buttons.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class AuthenticationPostParameters
    {
        public const string OLD_PASSWORD = "oldPassword";
        public const string NEW_PASSWORD = "newPassword";
        public const string CONFIRM_PASSWORD = "confirmPassword";

        public const string USER_NAME = "username";
        public const string PASSWORD = "password";
        public const string STATE_CONTEXT = "StateContext";

        public const string BUTTON = "button";
        public const string LOGIN_BUTTON = "loginBtn";
        public const string CHANGE_PASSWORD_BUTTON = "ChangePasswordBtn";
        public const string CHANGE_PASSWORD_CONFIRM_BUTTON ="ChangePasswordConfirmBtn";
    }
}
