/*
 * Provides the shared logic of forms controllers that sign a user in with explicit credentials: it
 * checks that each post carries the expected button field, maps authentication and change-password
 * status codes to a re-prompt, a failure message page or a generic failure, and ends a successful
 * sign-in with an XML token response. The public ExplicitLogic, RequestToken and
 * TokenIssuingService properties must be set before any handler runs. Session is the shared state
 * between requests: ChangePasswordConfirmView stores the change-password result that
 * HandleChangePasswordConfirm reads back, and ChangePasswordView reads a stored claims principal.
 * AuthenticationSuccessView clears and abandons the session, so it has to be the last step of a
 * flow.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Messages.Extensions;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Controllers
{
    /// <summary>
    /// Derived controllers supply the sign-in and change-password actions and must implement
    /// AuthenticateView, which the re-prompt branch of HandleAuthenticateFailure renders.
    /// </summary>
    public abstract class ExplicitFormsControllerBase :
            FormsControllerBase,
            IExplicitLogicConsumer,
            IRequestContentTypeHolder,
            IRequestTokenConsumer
    {
        /// <summary>
        /// These action names are turned into form and cancel URLs by ResolveActionRelativeUrl;
        /// ChangePasswordActionName and ChangePasswordConfirmActionName are also passed to View as
        /// the view names.
        /// </summary>
        public const string FailureMessageConfirmActionName = "FailureMessageConfirm";
        public const string ChangePasswordActionName = "ChangePassword";
        public const string ChangePasswordAttemptActionName = "ChangePasswordAttempt";
        public const string ChangePasswordConfirmActionName = "ChangePasswordConfirm";
        public const string ChangeExpiredPasswordActionName = "ChangeExpiredPassword";
        public const string CancelChangePasswordActionName = "CancelChangePassword";

        /// <summary>
        /// ChangePasswordConfirmView writes the result under the first key and
        /// HandleChangePasswordConfirm reads it; this class only reads the principal under the
        /// second key, in ChangePasswordView.
        /// </summary>
        public const string ChangePasswordResultSessionKey = "ObneZo:ChangePasswordResult";
        public const string ClaimsPrincipalSessionKey = "ObneZo:ClaimsPrincipal";

        /// <summary>
        /// Used for Authenticate, Settings and ExpiredUser; a null value makes every handler that
        /// touches it throw NullReferenceException.
        /// </summary>
        public IExplicit ExplicitLogic { get; set; }

        public string RequestContentType { get; set; }

        /// <summary>
        /// Passed to the response factory, whose password claim rewrites its RequestedLifetime
        /// while the response is built.
        /// </summary>
        public RequestToken RequestToken { get; set; }

        /// <summary>
        /// Passed to the response factory; its Id becomes the issuer of the claims in the token.
        /// </summary>
        public Security.Tokens.Interfaces.ITokenService TokenIssuingService { get; set; }

        #region Action Methods

        /// <summary>
        /// Action Method confirming a failure message.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)] // Allow only Post.
        [AcceptRequestContentTypes("application/x-www-form-urlencoded", Order = 1)]
        [VerifyStateContext(Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml", ClientMustAcceptAllTypes = true, Order = 3)]
        public ActionResult FailureMessageConfirm()
        {
            // Check for unexpected form fields
            var result = this.CheckFailureMessageConfirmFormFieldsAcceptable();
            // Null means the confirm button was posted; the user is still shown the failure view,
            // because confirming only acknowledges a message and never resumes the sign-in.
            if (result == null)
            {
                result = this.FailureView();
            }

            return result;
        }
        #endregion

        #region Protected Operations
        /// <summary>
        /// Returns true only for "true" in any letter case, such as "True" or "TRUE"; a missing
        /// field, "1" or "on" all give false.
        /// </summary>
        protected bool GetFormFieldAsBoolean(string fieldId)
        {
            var formFieldValue = this.GetFormField(fieldId);

            return !String.IsNullOrEmpty(formFieldValue)
                    && String.Equals(Boolean.TrueString, formFieldValue, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs after ChangePasswordConfirmView has stored the result and signs the user in again
        /// with the new password kept in that result's UserInfo.
        /// </summary>
        protected ActionResult HandleChangePasswordConfirm()
        {
            // Check for unexpected form fields
            var result = this.CheckChangePasswordConfirmFormFieldsAcceptable();
            if (result != null)
            {
                return result;
            }

            // Recover ChangePasswordResult from Session
            var changePasswordResult = (ChangePasswordResult)this.Session[ChangePasswordResultSessionKey];
            // A missing session entry, or one without user info, gives the generic failure view
            // instead of a NullReferenceException.
            if (changePasswordResult == null || changePasswordResult.UserInfo == null)
            {
                return this.FailureView();
            }

            // Re-authenticate with the updated credentials.
            var authResult = this.ExplicitLogic.Authenticate(changePasswordResult.UserInfo.UserIdentity, null, changePasswordResult.UserInfo.Password);

            if (!authResult.IsSuccess())
            {
                // Failed credential retry is a special case since the Notification 
                // effectively terminates this session. Thus, the 'Cancel' button on 
                // the change password page will return an generic 'Access Denied' 
                // message rather than return to the login page.
                return this.HandleReauthenticateFailure(authResult);
            }

            // A success hands over to AuthenticationSuccessView, which also drops the stored
            // result together with the rest of the session.
            return this.AuthenticationSuccessView(authResult);
        }

        /// <summary>
        /// The message key is the bundle prefix plus the enum name, so AccountLockedOut gives
        /// ExplicitCoreMessages.ResourceBundle + "AccountLockedOut". Unlike
        /// HandleAuthenticateFailure, BadUsernameOrPassword here shows the failure message page
        /// rather than the login form again.
        /// </summary>
        protected ActionResult HandleReauthenticateFailure(AuthenticationResult result)
        {
            var messageKey = ExplicitCoreMessages.ResourceBundle + Enum.GetName(typeof(AuthenticationStatus), result.AuthenticationStatus);

            switch (result.AuthenticationStatus)
            {
                // Notification errors
                case AuthenticationStatus.BadUsernameOrPassword:
                case AuthenticationStatus.InvalidLocalAccount:
                case AuthenticationStatus.InvalidDomainAccount:
                case AuthenticationStatus.AccountLockedOut:
                case AuthenticationStatus.UserAccountDisabled:
                case AuthenticationStatus.PasswordMustMeetComplexityRequirements:
                case AuthenticationStatus.LogonScriptError:
                    return this.FailureMessageView(messageKey);
                default:
                    return this.AuthenticationFailureView(result);

            }
        }

        protected ActionResult HandleAuthenticateFailure(AuthenticationResult result)
        {
            // This check comes before the key is built, so a user who must change the password
            // gets the change password form in expired mode instead of an error.
            if (result.AuthenticationStatus == AuthenticationStatus.UserMustChangePasswordAtNextLogon)
            {
                return this.ChangePasswordView(true);
            }

            var messageKey = ExplicitCoreMessages.ResourceBundle + Enum.GetName(typeof(AuthenticationStatus), result.AuthenticationStatus);

            // Collects the ids of the form fields to flag; each re-prompt case adds its ids and
            // jumps with goto case to the BadUsernameOrPassword branch, which attaches the message
            // to them and shows the login form again.
            var failedFieldList = new List<String>();

            switch (result.AuthenticationStatus)
            {
                // Authentication Errors
                case AuthenticationStatus.InvalidLocalAccount:
                case AuthenticationStatus.InvalidDomainAccount:
                case AuthenticationStatus.AccountLockedOut:
                case AuthenticationStatus.UserAccountDisabled:
                case AuthenticationStatus.PasswordMustMeetComplexityRequirements:
                case AuthenticationStatus.PasswordNotMinimumAge:
                case AuthenticationStatus.AuthenticationTimeExpired:
                case AuthenticationStatus.LogonScriptError:
                    return this.FailureMessageView(messageKey);

                // Re-promption workflows

                // Empty Username
                case AuthenticationStatus.UsernameCanNotBeEmpty:
                    failedFieldList.Add(ExplicitFormsViewConstants.UsernameId);
                    goto case AuthenticationStatus.BadUsernameOrPassword;

                // Empty Username and Password
                case AuthenticationStatus.UsernameAndPasswordAreEmpty:
                    // For example, with the domain field shown the list becomes username and
                    // domain; the password field is not flagged.
                    failedFieldList.Add(ExplicitFormsViewConstants.UsernameId);
                    if (!ExplicitLogic.Settings.HideDomainField)
                    {
                        failedFieldList.Add(ExplicitFormsViewConstants.DomainId);
                    }
                    goto case AuthenticationStatus.BadUsernameOrPassword;

                // Username or Password not formatted correctly
                case AuthenticationStatus.UsernameIllFormed:
                case AuthenticationStatus.UsernameMissingDomain:
                    // A badly formed name flags the domain field while it is shown, and the
                    // username field when the domain field is hidden.
                    failedFieldList.Add(ExplicitLogic.Settings.HideDomainField ? ExplicitFormsViewConstants.UsernameId : ExplicitFormsViewConstants.DomainId);
                    goto case AuthenticationStatus.BadUsernameOrPassword;

                // Empty Password
                case AuthenticationStatus.PasswordCanNotBeEmpty:
                    failedFieldList.Add(ExplicitFormsViewConstants.PasswordId);
                    goto case AuthenticationStatus.BadUsernameOrPassword;

                // Bad Credential (Username or Password)
                case AuthenticationStatus.BadUsernameOrPassword:
                    // Reached directly, the list is empty, so the message is added without any
                    // flagged field.
                    this.AddErrorMessage(messageKey, failedFieldList.ToArray());
                    return this.AuthenticateView();

                default:
                    return this.AuthenticationFailureView(result);
            }
        }

        protected ActionResult HandleChangePasswordFailed(bool isExpired, ChangePasswordStatus changePasswordStatus)
        {
            // The message key is built the same way as in the authentication handlers, for example
            // the bundle prefix plus "NewPasswordTooShort".
            var failCode = Enum.GetName(typeof(ChangePasswordStatus), changePasswordStatus);
            var messageKey = ExplicitCoreMessages.ResourceBundle + failCode;

            // Statuses matched by a case add a field error and show the change password form again
            // in the same mode; any other status ends on the failure message page.
            switch (changePasswordStatus)
            {
                case ChangePasswordStatus.OldPasswordIncorrect:
                case ChangePasswordStatus.NewPasswordCannotBeEmpty:
                    this.AddErrorMessage(messageKey, ExplicitFormsViewConstants.OldPasswordId);
                    break;

                case ChangePasswordStatus.NewPasswordMustMeetComplexityRequirements:
                case ChangePasswordStatus.NewPasswordTooShort:
                case ChangePasswordStatus.NewPasswordTooLong:
                case ChangePasswordStatus.NewPasswordTooWeak:
                case ChangePasswordStatus.NewPasswordCannotRepeatPreviouslyValues:
                    this.AddErrorMessage(messageKey, ExplicitFormsViewConstants.NewPasswordId, ExplicitFormsViewConstants.ConfirmPasswordId);
                    break;

                default:
                    return this.FailureMessageView(messageKey);
            }

            return this.ChangePasswordView(isExpired);
        }

        /// <summary>
        /// Like the other Check methods, returns null when the post is acceptable and otherwise a
        /// ready failure result that the caller returns unchanged.
        /// </summary>
        protected ActionResult CheckFailureMessageConfirmFormFieldsAcceptable()
        {
            if (!this.IsFormFieldPresent(ExplicitFormsViewConstants.FailureMessageConfirmButtonId))
            {
                return ParamsNotExpectedFailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }

            return null;
        }

        protected ActionResult CheckChangePasswordConfirmFormFieldsAcceptable()
        {
            if (!this.IsFormFieldPresent(ExplicitFormsViewConstants.ChangePasswordConfirmButtonId))
            {
                return ParamsNotExpectedFailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }

            return null;
        }

        protected ActionResult CheckChangePasswordFormFieldsAcceptable(bool isExpired, string oldPassword, string newPassword, string confirmPassword)
        {

            // A missing button or any null password value counts as an unexpected request and
            // gives the generic failure, not a field error on the form.
            if (!this.IsFormFieldPresent(ExplicitFormsViewConstants.ChangePasswordButtonId)
                    || (oldPassword == null)
                    || (newPassword == null)
                    || (confirmPassword == null)
                    )
            {
                return ParamsNotExpectedFailureView(ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }

            // Ordinal comparison is case and culture sensitive, so "Secret1" and "secret1" do not
            // match and the form is shown again with both new-password fields flagged.
            if (!newPassword.Equals(confirmPassword, StringComparison.Ordinal))
            {
                // If unique constraint are not met, then set the appropriate error message.
                var messageKey = ExplicitFormsMessages.ChangePasswordMismatchErrorTextKey;

                this.AddErrorMessage(messageKey, ExplicitFormsViewConstants.NewPasswordId, ExplicitFormsViewConstants.ConfirmPasswordId);

                return this.ChangePasswordView(isExpired);
            }

            return null;
        }

        protected ActionResult CheckAuthenticateFormFieldsAcceptable(string username, string password)
        {
            if (!this.IsFormFieldPresent(ExplicitFormsViewConstants.LoginButtonId)
                    || username == null
                    || password == null)
            {
                return ParamsNotExpectedFailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }

            return null;
        }

        /// <summary>
        /// With a result the failure view gets the status message key, for example the prefix plus
        /// "AccountLockedOut"; a null result gives the plain failure view.
        /// </summary>
        protected ActionResult AuthenticationFailureView(AuthenticationResult result)
        {
            if (result != null)
            {
                return this.FailureView(ExplicitCoreMessages.ResourceBundle + Enum.GetName(typeof(AuthenticationStatus), result.AuthenticationStatus));
            }

            return this.FailureView();
        }

        /// <summary>
        /// Ends the sign-in sequence with the token response for the authenticated user; the
        /// credential update information carries the password expiry and, where the user may
        /// change the password, the address of the change password action.
        /// </summary>
        protected ActionResult AuthenticationSuccessView(AuthenticationResult authResult)
        {
            // The update info is always created, even without password info, because the response
            // factory rejects a null one.
            var updateInfo = new CredentialUpdateInfo();
            if (authResult.PasswordInfo != null)
            {
                if (authResult.PasswordInfo.PasswordExpiryWarning != null)
                {
                    updateInfo.SetExpirationTime(authResult.PasswordInfo.PasswordExpiryWarning.ExpiryTime);
                }

                // A change URL is offered only when the user can change the password and the
                // setting is Always; otherwise UpdateServiceUrl is left unset.
                if (authResult.PasswordInfo.CanChangePassword && this.ExplicitLogic.Settings.AllowUserPasswordChange == AllowPasswordChangeValue.Always)
                {
                    updateInfo.UpdateServiceUrl = this.ResolveActionAbsoluteUrl(ChangePasswordActionName);
                }
            }

            // Create builds the response from these fields only, so it is complete before the
            // session is cleared below.
            var response = new RequestTokenResponseFactory(this.TokenIssuingService, this.RequestToken, authResult.UserInfo, updateInfo).Create();

            // Clearing and abandoning the session drops the stored change-password result, which
            // holds the password, along with the claims principal.
            this.Session.Clear();
            this.Session.Abandon();

            return Xml(response, "application/vnd.obrotro.requesttokenresponse+xml");
        }

        protected ActionResult ParamsNotExpectedFailureView(string logMessage)
        {
            // The status and log message are set before the view is built so that FailureView can
            // pick them up.
            this.ClientStatus = "error-params-not-expected";
            this.ClientLogMessage = logMessage;

            return this.FailureView();
        }

        protected ActionResult ChangePasswordView(bool isExpired)
        {
            // Keeps the current ExplicitLogic in session under the key defined by
            // ExplicitLogicConsumerAttribute.
            this.Session[ExplicitLogicConsumerAttribute.ExplicitLogicSessionKey] = this.ExplicitLogic;

            // In expired mode the name comes from ExplicitLogic.ExpiredUser; otherwise a claims
            // principal must already be in session, or the cast yields null and reading Name
            // throws.
            var username = isExpired ? this.ExplicitLogic.ExpiredUser : ((IClaimsPrincipal)this.Session[ClaimsPrincipalSessionKey]).Name;
            this.ViewData[ExplicitFormsViewConstants.UserKey] = username;

            this.ViewData[ExplicitFormsViewConstants.EmptyPasswordAllowedKey] = this.ExplicitLogic.Settings.AllowZeroLengthPassword;
            this.ViewData[ExplicitFormsViewConstants.ChangePasswordInfoTextKey] = isExpired ? ExplicitFormsMessages.ChangeExpiredPasswordInfoKey : ExplicitFormsMessages.ChangePasswordInfoKey;
            // The form posts to ChangeExpiredPassword in expired mode and to ChangePasswordAttempt
            // otherwise; cancel always goes to CancelChangePassword.
            this.ViewData[FormsViewConstants.ActionUrlKey] = this.ResolveActionRelativeUrl(isExpired ? ChangeExpiredPasswordActionName : ChangePasswordAttemptActionName);
            this.ViewData[FormsViewConstants.CancelActionUrlKey] = this.ResolveActionRelativeUrl(CancelChangePasswordActionName);

            this.ClientResult = "update-credentials";

            return this.View(ChangePasswordActionName);
        }

        protected ActionResult ChangePasswordConfirmView(ChangePasswordResult result)
        {
            // Stored for HandleChangePasswordConfirm, which reads it back when the confirm button
            // is posted.
            this.Session[ChangePasswordResultSessionKey] = result;

            this.ViewData[FormsViewConstants.ActionUrlKey] = this.ResolveActionRelativeUrl(ChangePasswordConfirmActionName);

            return this.View(ChangePasswordConfirmActionName);
        }

        protected ActionResult FailureMessageView(String messageKey)
        {
            // The page posts to FailureMessageConfirm, which checks for the confirm button and
            // then shows the failure view.
            this.ViewData[FormsViewConstants.ActionUrlKey] = this.ResolveActionRelativeUrl(FailureMessageConfirmActionName);
            this.ViewData[ExplicitFormsViewConstants.FailureErrorTextKey] = messageKey;

            // The literal matches ExplicitFormsViewConstants.FailureMessageViewName.
            return this.View("FailureMessage");
        }

        /// <summary>
        /// Renders the authenticate view.
        /// </summary>
        protected abstract ActionResult AuthenticateView();
        #endregion
    }
}
