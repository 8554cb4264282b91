/*
 * Collects the names shared by the controller and the views: the Id values are the names of posted
 * form fields that the controller checks, Key values index ViewData, and the ViewName constants
 * name views. DomainId and DomainKey both hold "domain", one as a form field name and one as a
 * ViewData key.
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    public class ExplicitFormsViewConstants
    {
        // Username
        public static readonly string UsernameId = "username";

        /// <summary>
        /// The SaveId values are separate names from the plain field ids.
        /// </summary>
        public static readonly string UsernameSaveId = "ExplicitForms-Username";

        public static readonly string UserKey = "user";

        // Password
        public static readonly string PasswordId = "password";

        public static readonly string PasswordSaveId = "ExplicitForms-Password";

        // Domain
        public static readonly string DomainId = "domain";

        public static readonly string DomainSaveId = "ExplicitForms-Domain";

        public static readonly string DomainKey = "domain";

        public static readonly string HideDomainFieldKey = "HideDomainField";

        public static readonly string DomainsKey = "Domains";

        // Login Button
        public static readonly string LoginButtonId = "loginBtn";

        // Change Password
        public static readonly string OldPasswordId = "oldPassword";

        public static readonly string NewPasswordId = "newPassword";

        public static readonly string ConfirmPasswordId = "confirmPassword";

        /// <summary>
        /// Holds a Boolean that ChangePassword.PasswordConstraint unboxes, taken from the
        /// AllowZeroLengthPassword setting.
        /// </summary>
        public static readonly string EmptyPasswordAllowedKey = "EmptyPasswordAllowed";

        // Change Password Button
        public static readonly string ChangePasswordButtonId = "changePasswordBtn";

        // Change Password Confirm Button
        public static readonly string ChangePasswordConfirmButtonId = "changePasswordConfirmBtn";

        public static readonly string ChangePasswordInfoTextKey = "ChangePasswordInfoText";

        // Save Credentials
        public static readonly string SaveCredentialsKey = "saveCredentials";

        // Change Password
        public const string ChangePasswordViewName = "ChangePassword";

        // Change Password Confirm
        public const string ChangePasswordConfirmViewName = "ChangePasswordConfirm";

        // FailureMessage
        public const string FailureMessageViewName = "FailureMessage";

        public static readonly string FailureErrorTextKey = "FailureErrorText";

        // Failure Message Confirm Button
        public static readonly string FailureMessageConfirmButtonId = "failureMessageConfirmBtn";
    }
}
