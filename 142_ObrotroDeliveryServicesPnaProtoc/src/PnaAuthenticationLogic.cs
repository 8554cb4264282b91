using System;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Properties;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.ServiceLocator;
using PnaAuthenticationSection = Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration.PnaAuthenticationSection;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    /// <summary>
    /// Enable PNA protocol for explicit password change only (v1).
    /// 
    /// Explicit user password change is disabled per default, and
    /// therefore this Pna authentication is of no use unless enabling 
    /// Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.AllowUserPasswordChangeElement
    /// AllowPasswordChange is set to "Expired" or "Always".
    /// </summary>
    public class PnaAuthenticationLogic
    {
        /// <summary>
        /// These constants are the IDs sent to the client in the DPErrorId header, so the string
        /// value is what travels on the wire. CharlotteError sends "CharlotteErrorOther".
        /// </summary>
        public const string CharlotteError                  = "CharlotteErrorOther";
        public const string CharlotteErrorCredentialsExpired        = "CharlotteErrorCredentialsExpired";
        public const string CharlotteErrorAccountLockedOut          = "CharlotteErrorAccountLockedOut";
        public const string CharlotteErrorAccountDisabled           = "CharlotteErrorAccountDisabled";
        public const string CharlotteErrorInvalidLogonHours         = "CharlotteErrorInvalidLogonHours";
        public const string CharlotteErrorCredentialsMustChange     = "CharlotteErrorCredentialsMustChange";
        public const string CharlotteErrorBadCredentials            = "CharlotteErrorBadCredentials";
        public const string ChangePasswordErrorOperationFailed      = "ChangePasswordErrorOperationFailed";
        public const string ChangePasswordErrorNewPasswordInvalid   = "ChangePasswordErrorNewPasswordInvalid";
        public const string ChangePasswordErrorOldPasswordInvalid   = "ChangePasswordErrorOldPasswordInvalid";

        private static readonly Diagnostics.Tracer tracer = TraceHelper.Tracer;
        private readonly PnaAuthenticationSection authenticationConfiguration;
        private readonly IExplicit explicitLogic;

        /// <summary>
        /// Initializes a new instance of the PnaAuthenticationLogic class.
        /// In production code the default configuration will be acquired through ServiceLocation
        /// 
        /// If not a NullReferenceException will be thrown.
        /// </summary>
        /// <param name="explicitAuthLogic">Explicit authentication logic</param>
        public PnaAuthenticationLogic(IExplicit explicitAuthLogic)
        {
            if (explicitAuthLogic == null)
            {
                throw new ArgumentNullException("explicitAuthLogic");
            }

            this.explicitLogic = explicitAuthLogic;
            // The section is resolved from the container on every construction. A missing
            // registration or a bad config section throws here, before the request is examined.
            this.authenticationConfiguration = ServiceLocation.GetInstance<PnaAuthenticationSection>();
        }

        /// <summary>
        /// The password change method for Pna http POST /Authentication/ChangePassword
        /// </summary>
        /// <param name="request">input containing Pna change password request</param>
        /// <returns>response as Xml serialized string</returns>
        public string ChangePassword(AdminProtocol.TRequestChangePassword request)
        {
            // Policy is checked before the old password, so a disabled feature never calls
            // Authenticate for the account.
            if (!this.IsChangePasswordAllowed())
            {
                tracer.WriteError("PnaAuthenticationLogic: change password disallowed");
                throw new PnaAuthenticationException(PnaAuthenticationLogic.ChangePasswordErrorOperationFailed);
            }

            /* no other exceptions should be thrown from below method*/
            try
            {
                tracer.WriteInformation("PnaAuthenticationLogic: change password allowed");
                string response = this.ChangeUserPassword(request);
                return response;
            }
            catch (PnaAuthenticationException)
            {
                // Protocol errors pass through unchanged so their specific ID survives. Only
                // unexpected exceptions are collapsed into CharlotteErrorOther below.
                throw;
            }
            catch (Exception e)
            {
                // Anything else, including failures inside the authentication service, is logged
                // here. The caller then sees only a PnaAuthenticationException from this method.
                tracer.WriteError("PnaAuthenticationLogic: change password Exception {0}", e);
                LogHelper.ChangePasswordError(e);
                throw new PnaAuthenticationException(PnaAuthenticationLogic.CharlotteError);
            }
        }

        /// <summary>
        /// Parse the Pna change password request (requries old credentials)
        /// </summary>
        /// <param name="cpRequest">Change password request</param>
        /// <returns>Change password response as Xml serialized string</returns>
        /// <exception cref="PnaAuthenticationException">mapped based on credentials</exception>
        private string ChangeUserPassword(AdminProtocol.TRequestChangePassword cpRequest)
        {
            tracer.WriteInformation("PnaAuthenticationLogic: parsing change password request");
            // The old credentials are verified first. cpRequest.Domain must be non-null because
            // its Domain member is read.
            AuthenticationResult result = this.explicitLogic.Authenticate(
                cpRequest.UserName,
                cpRequest.Domain.Domain,
                cpRequest.OldPassword);

            // The guard avoids evaluating IsSuccess and the UserInfo lookup unless verbose tracing
            // is on. UserInfo may be null at this point, so it is printed as "?".
            if (PnaAuthenticationLogic.tracer.TraceVerbose)
            {
                PnaAuthenticationLogic.tracer.WriteVerbose(
                    "PnaAuthenticationLogic: Authenticate response status: {0}, isSuccess: {1}, password expired: {2}",
                    result.AuthenticationStatus,
                    result.IsSuccess(),
                    result.UserInfo == null ? "?" : result.UserInfo.PasswordExpired.ToString());
            }

            // AccessTokenExpired counts as success here so an expired password can reach the
            // change step. Known failure statuses map to their own IDs, and any other status maps
            // to CharlotteErrorBadCredentials.
            if (!IsAuthenticateSuccess(result))
            {
                tracer.WriteError("PnaAuthenticationLogic: change password credentials invalid");
                switch (result.AuthenticationStatus)
                {
                    // AccountPasswordExpired is reported as an error. Only AccessTokenExpired and
                    // PasswordChangeRequired lead on to a change.
                    case AuthenticationStatus.AccountPasswordExpired:
                        throw new PnaAuthenticationException(CharlotteErrorCredentialsExpired);
                    case AuthenticationStatus.AccountLockedOut:
                        throw new PnaAuthenticationException(CharlotteErrorAccountLockedOut);
                    case AuthenticationStatus.AccountDisabled:
                        throw new PnaAuthenticationException(CharlotteErrorAccountDisabled);
                    case AuthenticationStatus.AccountInvalidLogonHours:
                        throw new PnaAuthenticationException(
                            CharlotteErrorInvalidLogonHours);
                    case AuthenticationStatus.AccountMustChangePassword:
                        throw new PnaAuthenticationException(
                            CharlotteErrorCredentialsMustChange);
                    default:
                        throw new PnaAuthenticationException(CharlotteErrorBadCredentials);
                }
            }

            tracer.WriteVerbose("PnaAuthenticationLogic: change password access token valid");
            // A login that succeeds with a current password is refused with
            // ChangePasswordErrorOperationFailed. This endpoint only changes passwords the
            // authentication result marks as expired or requiring change.
            if (!IsPasswordExpired(result))
            {
                tracer.WriteError("PnaAuthenticationLogic: change password credentials not expired");
                throw new PnaAuthenticationException(ChangePasswordErrorOperationFailed);
            }


            tracer.WriteInformation("PnaAuthenticationLogic: attempting change password");
            // The old password comes from result.UserInfo, not from the request, so UserInfo must
            // be non-null on this path.
            ChangePasswordResult passwordResult = this.explicitLogic.ChangeExpiredPassword(
                result.UserInfo.Password,
                cpRequest.NewPassword);
            tracer.WriteVerbose(
                "Change password status: {0}, isSuccess: {1}",
                passwordResult.ChangePasswordStatus,
                passwordResult.IsSuccess());

            return GetResponseXml(passwordResult);
        }

        /// <summary>
        /// Parse the change password result and produce the approriate
        /// Pna change password response marshalled to xml
        /// </summary>
        /// <param name="passwordResult">Change password response result object</param>
        /// <returns>Pna change password response marshalled to xml</returns>
        /// <exception cref="PnaAuthenticationException">mapped based on credentials</exception>
        private static string GetResponseXml(ChangePasswordResult passwordResult)
        {
            tracer.WriteInformation("PnaAuthenticationLogic: change password result {0}",
                Enum.GetName(typeof (ChangePasswordStatus), passwordResult.ChangePasswordStatus));
            // Failure statuses become error IDs, with unknown ones mapped to
            // ChangePasswordErrorOperationFailed. Success is reported only through the response
            // XML.
            if (!passwordResult.IsSuccess())
            {
                switch (passwordResult.ChangePasswordStatus)
                {
                    case ChangePasswordStatus.NewPasswordNotValid:
                        throw new PnaAuthenticationException(ChangePasswordErrorNewPasswordInvalid);
                    case ChangePasswordStatus.OldPasswordIsNotValid:
                        throw new PnaAuthenticationException(ChangePasswordErrorOldPasswordInvalid);
                    default:
                        throw new PnaAuthenticationException(ChangePasswordErrorOperationFailed);
                }
            }

            string changePasswordResponseXml = GetChangePasswordResponseXml();
            return changePasswordResponseXml;
        }

        /// <summary>
        /// Create xml serialized Pna change password response
        /// </summary>
        /// <returns>Pna change password response</returns>
        private static string GetChangePasswordResponseXml()
        {
            // The response is sent with no fields set; its type alone tells the client the change
            // succeeded.
            var changePasswordResponse = new AdminProtocol.TResponseChangePassword();

            var marshaller = new AdminProtocol.AdminProtocolMarshaller(4, 2);
            return marshaller.MarshallMessageUTF8(changePasswordResponse);
        }

        /// <summary>
        /// Determine if Explicit people is configured
        /// to allow user password change on policy basis
        /// Other policy elements are available, but not used in this version
        /// </summary>
        /// <returns>True if administrative policy provider is allowing PNA change passowrd</returns>
        private bool IsChangePasswordAllowed()
        {
            AllowPasswordChangeValue explicitPasswordPolicy =
                this.explicitLogic.Settings.AllowUserPasswordChange;
            bool enabled = this.authenticationConfiguration.ChangePasswordEnabled;
            tracer.WriteVerbose(
                "PnaAuthenticationLogic: change password enabled {0} (explicitPasswordPolicy: {1})",
                enabled,
                explicitPasswordPolicy);

            // Both settings must agree. The explicit policy must be Always or Expired, and
            // ChangePasswordEnabled must be true in the section. For example, policy Always with
            // ChangePasswordEnabled false returns false, and any other policy value returns false
            // regardless of the section.
            if ((explicitPasswordPolicy == AllowPasswordChangeValue.Always) ||
                (explicitPasswordPolicy == AllowPasswordChangeValue.ExpiredOnly))
            {
                // Change password is only enabled for Pna if change password is explicitly enabled and 
                // explicit people change password policy is Expired or Always
                return enabled;
            }

            return false;
        }

        /// <summary>
        /// Determine if authentication is to be considered success
        /// </summary>
        /// <param name="result">authentication result object</param>
        /// <returns>True if authentication succeeded or the access token is expired</returns>
        private static bool IsAuthenticateSuccess(AuthenticationResult result)
        {
            // Success or an expired access token both count. Every other status goes through the
            // error mapping in ChangeUserPassword.
            return result.IsSuccess() || AuthenticationStatus.AccessTokenExpired == result.AuthenticationStatus;
        }

        /// <summary>
        /// Determine if authentication state shows that a password is expired
        /// </summary>
        /// <param name="result">authentication result object</param>
        /// <returns>True if authentications shows us that the credentials is up for change password</returns>
        private static bool IsPasswordExpired(AuthenticationResult result)
        {
            // Both statuses must also pass IsAuthenticateSuccess for this check to be reached.
            return AuthenticationStatus.AccessTokenExpired == result.AuthenticationStatus ||
                   AuthenticationStatus.PasswordChangeRequired == result.AuthenticationStatus;
        }
    }
}
