/*
 * Holds the localisation resource keys for the forms sign-in, change-password and failure pages,
 * each formed as the "ExplicitFormsCommon:" prefix plus a name, for example
 * "ExplicitFormsCommon:LoginButtonText".
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon
{
    public class ExplicitFormsMessages
    {
        /// <summary>
        /// Static initialisers run in the order they are written, so this prefix must stay first;
        /// moved below the others, those keys would concatenate with null and hold only their
        /// suffix.
        /// </summary>
        public static readonly string ResourceBundle = "ExplicitFormsCommon:";

        // Login Page
        public static readonly string UsernameLabelKey = ResourceBundle + "UsernameLabel";
        public static readonly string DomainUserLabelKey = ResourceBundle + "DomainUserLabel";
        public static readonly string DomainUserAssistiveTextKey = ResourceBundle + "DomainUserAssistiveText";
        public static readonly string PasswordLabelKey = ResourceBundle + "PasswordLabel";
        public static readonly string DomainLabelKey = ResourceBundle + "DomainLabel";
        public static readonly string SaveCredentialsLabelKey = ResourceBundle + "SaveCredentialsLabel";
        public static readonly string LoginButtonTextKey = ResourceBundle + "LoginButtonText";

        // Change Password workflows
        public static readonly string OldPasswordLabelKey = ResourceBundle + "OldPasswordLabel";
        public static readonly string NewPasswordLabelKey = ResourceBundle + "NewPasswordLabel";
        public static readonly string ConfirmPasswordLabelKey = ResourceBundle + "ConfirmPasswordLabel";
        public static readonly string ChangePasswordHeadingKey = ResourceBundle + "ChangePasswordHeadingText";
        public static readonly string ChangePasswordConfirmTextKey = ResourceBundle + "ChangePasswordConfirmText";
        /// <summary>
        /// Field names and suffixes do not always match: this key ends in
        /// "MustChangeExpiredPasswordInfoText", and ChangePasswordMismatchErrorTextKey ends in
        /// "ChangePasswordConfirmDifferentErrorText".
        /// </summary>
        public static readonly string ChangeExpiredPasswordInfoKey = ResourceBundle + "MustChangeExpiredPasswordInfoText";
        public static readonly string ChangePasswordInfoKey = ResourceBundle + "ChangePasswordInfoText";
        public static readonly string ChangePasswordButtonTextKey = ResourceBundle + "ChangePasswordButtonText";
        public static readonly string ChangePasswordConfirmButtonTextKey = ResourceBundle + "ChangePasswordConfirmButtonText";

        // Change Password Failed Workflow
        public static readonly string ChangePasswordFailedErrorTextKey = ResourceBundle + "ChangePasswordFailedErrorText";
        public static readonly string ChangePasswordMismatchErrorTextKey = ResourceBundle + "ChangePasswordConfirmDifferentErrorText";

        // General
        public static readonly string LoginFailedErrorTextKey = ResourceBundle + "LoginFailedErrorText";
        public static readonly string CancelButtonTextKey = ResourceBundle + "CancelButtonText";

        // Authentication failed
        public static readonly string FailureMessageConfirmButtonTextKey = ResourceBundle + "FailureMessageConfirmButtonText";

    }
}
