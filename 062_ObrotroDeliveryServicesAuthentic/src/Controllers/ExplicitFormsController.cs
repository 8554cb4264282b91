/*
 * Drives the ExplicitForms sign-in and password-change pages: each action runs behind ordered
 * filter attributes that check content types, state context, session entries and whether the
 * protocol is enabled, then works through ExplicitLogic and its Settings. Sign-in goes from
 * Authenticate, which renders the form, to AuthenticateAttempt, which validates the posted fields
 * and then calls ExplicitLogic.Authenticate. The password change for a signed-in user must start
 * with the ChangePassword GET, which stores the claims principal in session for
 * ChangePasswordAttempt to read back. Failures in the workflow actions end in FailureView with a
 * generic message key, and unexpected exceptions are logged through ExplicitLogger first.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Controllers;
using System.Web.Mvc;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.ExplicitFeature.Controllers
{
    /// <summary>
    /// Controller for Explicit Authentication through the ExplicitForms protocol.
    /// </summary>
    [HttpStatusCodeResultFilter]
    [LocaliserConsumer]
    public class ExplicitFormsController : ExplicitFormsControllerBase
    {
        /// <summary>
        /// The name for the Authenticate action.
        /// </summary>
        public const string AuthenticateActionName = @"Authenticate";

        /// <summary>
        /// The name for the Authenticate attempt action.
        /// </summary>
        public const string AuthenticateAttemptActionName = @"AuthenticateAttempt";

        /// <summary>
        /// The name for the Authenticate cancel action.
        /// </summary>
        public const string CancelAuthenticateActionName = @"CancelAuthenticate";

        /// <summary>
        /// The name of the current authentication protocol.
        /// </summary>
        public const string AuthenticationProtocolName = @"ExplicitForms";

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExplicitFormsController()
        {
            // GetInstanceOrDefault may return null here, so no protocol choices manager is a valid
            // outcome.
            IProtocolChoicesManager protocolChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            // The ProtocolChoicesManager can be null, so if it is, fall through to use the default TokenIssuingService, otherwise set to the protocol specific one
            if (protocolChoicesManager != null)
            {
                TokenIssuingService = protocolChoicesManager.IssuingTokenService;
                // Both base-class properties get the same issuing service instance, so issuing and
                // any other token use go through one service.
                TokenService = TokenIssuingService;
            }
        }

        /// <summary>
        /// Handles POST for the Authenticate action.
        /// Returns the resulting view.
        /// </summary>        
        [VerifyStateContext(Order = 2)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml" }, Order = 1)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml" }, ClientMustAcceptAllTypes = true, Order = 3)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 4)]    // Returns 404 if not enabled
        [RequestTokenConsumer(Order = 5, UseSession = true)]
        [ExplicitLogicConsumer(Order = 6)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Authenticate()
        {
            // The flag is stored as a string ("false" from XmlConvert) because the Authenticate
            // view reads SaveCredentialsKey with a string cast; storing a bool there would make
            // that cast throw.
            ViewData[ExplicitFormsViewConstants.SaveCredentialsKey] = XmlConvert.ToString(false);

            // Uses the override below, which fills the domain, password-rule and form URL entries
            // the view needs.
            return AuthenticateView();
        }

        /// <summary>
        /// Handles POST for the AuthenticateAttempt action.
        /// Returns the resulting view.
        /// </summary>
        /// <param name="username">The username being used to log in</param>
        /// <param name="domain">The domain</param>
        /// <param name="password">Associated password</param>
        [VerifyStateContext(Order = 2)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 1)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml" }, ClientMustAcceptAllTypes = true, Order = 3)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 4)]
        [RequestTokenConsumer(Order = 5, UseSession = true)]
        [ExplicitLogicConsumer(Order = 6)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult AuthenticateAttempt(string username, string domain, string password)
        {
            // The check returns null when the fields are acceptable, or a ready error result; the
            // ?? returns that error or goes on to the real attempt.
            var error = CheckAuthenticateFormFieldsAcceptable(username, password);
            return error ?? AttemptAuthentication(username, domain, password);
        }

        /// <summary>
        /// Handles POST for the CancelAuthenticate action.
        /// Returns the resulting view.
        /// </summary>
        [RequestTokenConsumer(UseSession = true, Order = 4)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 2)]
        [ExplicitLogicConsumer(Order = 5)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 3)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 1)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CancelAuthenticate()
        {
            // Only the Order values 1 to 5 in the attributes above gate this action; it returns
            // the base cancelled view and never touches credentials.
            return CancelledView();
        }

        /// <summary>
        /// Attempt to authenticate the user with the provided credentials.
        /// </summary>
        /// <param name="username">The username being used to log in</param>
        /// <param name="domain">The domain</param>
        /// <param name="password">Associated password</param>
        /// <returns>The resulting view.</returns>
        private ActionResult AttemptAuthentication(string username, string domain, string password)
        {
            // Reads the posted "saveCredentials" checkbox as a bool.
            var saveCredentials = GetFormFieldAsBoolean("saveCredentials");

            // Username, domain and save flag go into ViewData before the attempt, so any view
            // rendered afterwards, including a redisplayed Authenticate form, can show them again;
            // the password is never put in ViewData.
            ViewData[ExplicitFormsViewConstants.UserKey] = username;
            ViewData[ExplicitFormsViewConstants.DomainKey] = domain;
            // Stored as the string "true" or "false", matching the string cast in the Authenticate
            // view.
            ViewData[ExplicitFormsViewConstants.SaveCredentialsKey] = XmlConvert.ToString(saveCredentials);

            try
            {
                var authResult = ExplicitLogic.Authenticate(username, domain, password);
                // A non-success result is handed to HandleAuthenticateFailure rather than
                // FailureView, so its details can decide the response.
                return authResult.IsSuccess() ? AuthenticationSuccessView(authResult) : HandleAuthenticateFailure(authResult);
            }
            catch (ExplicitAuthenticationException)
            {
                // An ExplicitAuthenticationException is an expected failure: it gets the generic
                // login-failed message and is not logged.
                return FailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }
            catch(System.Exception e)
            {
                // Any other exception is logged as an error before the same generic message is
                // shown, so the user cannot tell the two cases apart.
                ExplicitLogger.AuthenticateFailed(e);
                return FailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }
        }

        /// <summary>
        /// Handles POST for the ChangeExpiredPassword action.
        /// Returns the resulting view.
        /// </summary>        
        [VerifyStateContext(Order = 2)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 3)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 4)]    // Returns 404 if not enabled
        [RequestTokenConsumer(Order = 5, UseSession = true)]
        [ExplicitLogicConsumer(FromSession = true, Order = 6)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 1)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ChangeExpiredPassword(string oldPassword, string newPassword, string confirmPassword)
        {
            try
            {
                // true marks the expired-password path for the shared form check;
                // ChangePasswordAttempt passes false. A non-null result is a ready error view.
                var formFieldsErrors = CheckChangePasswordFormFieldsAcceptable(true, oldPassword, newPassword, confirmPassword);
                if (formFieldsErrors != null)
                {
                    return formFieldsErrors;
                }

                // No claims principal is passed here, unlike ChangePasswordAttempt; ExplicitLogic
                // comes from session because of FromSession on its attribute.
                var res = ExplicitLogic.ChangeExpiredPassword(oldPassword, newPassword);
                // The same true flag is passed to the failure handler so it treats the status as
                // part of the expired-password path.
                return res.IsSuccess() ? ChangePasswordConfirmView(res) : HandleChangePasswordFailed(true, res.ChangePasswordStatus);
            }
            catch (ExplicitAuthenticationException)
            {
                // Expected authentication failures get the change-password message without
                // logging; the catch below also logs unexpected ones.
                return FailureView(ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }
            catch(System.Exception e)
            {
                ExplicitLogger.ChangePasswordFailed(e);
                return FailureView(ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }
        }

        /// <summary>
        /// Handles GET for the ChangePassword action.
        /// Returns the resulting view.
        /// </summary>
        [ClaimsAuthRequired(new[] { "uri:obrotro.deliveryservices.claim.hasPassword" }, Order = 1)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 2)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 3)]
        [RequestTokenFromToken(Order = 4)]
        [ExplicitLogicConsumer(Order = 5)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ChangePassword()
        {
            // Only AllowPasswordChangeValue.Allow lets the page render; every other setting
            // returns the change-password failure view.
            if (ExplicitLogic.Settings.AllowUserPasswordChange != AllowPasswordChangeValue.Allow)
            {
                return FailureView(ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }

            // ChangePasswordAttempt requires this entry: its VerifySession attribute checks the
            // key and the IClaimsPrincipal type, and the action casts it back. Skipping this GET
            // leaves the attempt without a principal.
            Session["ObneZo:ClaimsPrincipal"] = ClaimsPrincipal;

            // false selects the ordinary, not expired, form, matching the flag
            // ChangePasswordAttempt passes to the field check.
            return ChangePasswordView(false);
        }

        /// <summary>
        /// Handles POST for the ChangePasswordAttempt action.
        /// Returns the resulting view.
        /// </summary>
        [VerifyStateContext(Order = 2)]
        [VerifySession(Key = "ObneZo:ClaimsPrincipal", Type = typeof(IClaimsPrincipal), Order = 3)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 4)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 5)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 1)]
        [RequestTokenConsumer(Order = 6, UseSession = true)]
        [ExplicitLogicConsumer(FromSession = true, Order = 7)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ChangePasswordAttempt(string oldPassword, string newPassword, string confirmPassword)
        {
            try
            {
                // A non-null result means the posted passwords failed the form check, so
                // ExplicitLogic is never called.
                var formFieldsError = CheckChangePasswordFormFieldsAcceptable(false, oldPassword, newPassword, confirmPassword);
                if (formFieldsError != null)
                {
                    return formFieldsError;
                }

                // The cast cannot fail at this point because the VerifySession attribute (Order 3)
                // has already checked the entry's type.
                var res = ExplicitLogic.ChangePassword((IClaimsPrincipal)Session["ObneZo:ClaimsPrincipal"], oldPassword, newPassword);
                return res.IsSuccess() ? ChangePasswordConfirmView(res) : HandleChangePasswordFailed(false, res.ChangePasswordStatus);
            }
            catch (ExplicitAuthenticationException)
            {
                return FailureView(ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }
            catch(System.Exception e)
            {
                ExplicitLogger.ChangePasswordFailed(e);
                return FailureView(ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }
        }

        /// <summary>
        /// Handles POST for the CancelChangePassword action.
        /// Returns the resulting view.
        /// </summary>
        [RequestTokenConsumer(Order = 4, UseSession = true)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 2)]
        [ExplicitLogicConsumer(FromSession = true, Order = 5)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 3)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 1)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CancelChangePassword()
        {
            // Like CancelAuthenticate, it only returns the cancelled view; no session entry is
            // checked or cleared here.
            return CancelledView();
        }

        /// <summary>
        /// Handles POST for the ChangePasswordConfirm action.
        /// Returns the resulting view.
        /// </summary>
        [VerifyStateContext(Order = 2)]
        [VerifySession(Key = "ObneZo:ChangePasswordResult", Type=typeof(ChangePasswordResult), Order = 3)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml" }, ClientMustAcceptAllTypes = true, Order = 4)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 5)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 1)]
        [RequestTokenConsumer(Order = 6, UseSession = true)]
        [ExplicitLogicConsumer(FromSession = true, Order = 7)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ChangePasswordConfirm()
        {
            try
            {
                // Runs only after VerifySession has found a ChangePasswordResult under
                // "ObneZo:ChangePasswordResult"; the result is produced by the base class helper.
                return HandleChangePasswordConfirm();
            }
            catch (ExplicitAuthenticationException)
            {
                // Failures here use the login-failed key and the authenticate logger, not the
                // change-password ones used by the actions above.
                return FailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }
            catch(System.Exception e)
            {
                ExplicitLogger.AuthenticateFailed(e);
                return FailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }
        }

        /// <summary>
        /// Get the Authenticate view.
        /// </summary>
        /// <returns>The resulting view.</returns>
        protected override ActionResult AuthenticateView()
        {
            try
            {
                // The view casts HideDomainFieldKey and EmptyPasswordAllowedKey to bool and would
                // throw if either entry were missing.
                ViewData[ExplicitFormsViewConstants.HideDomainFieldKey] = ExplicitLogic.Settings.HideDomainField;
                // ToArray matters because the view reads this entry with 'as string[]' and quietly
                // falls back to an empty array for any other type. For example, with one domain
                // and a hidden field the view shows no assistive text, and with zero domains it
                // does not use a combo box.
                ViewData[ExplicitFormsViewConstants.DomainsKey] = ExplicitLogic.Settings.Domains.ToArray();
                // The view turns this into the password field pattern: true gives ".*" (empty
                // allowed), false gives ".+" (at least one character).
                ViewData[ExplicitFormsViewConstants.EmptyPasswordAllowedKey] = ExplicitLogic.Settings.AllowZeroLengthPassword;

                // Points the form submit and cancel buttons at the AuthenticateAttempt and
                // CancelAuthenticate actions of this controller.
                ViewData[FormsViewConstants.ActionUrlKey] = ResolveActionRelativeUrl(AuthenticateAttemptActionName);
                ViewData[FormsViewConstants.CancelActionUrlKey] = ResolveActionRelativeUrl(CancelAuthenticateActionName);

                // Renders the view named "Authenticate" with the ViewData set above.
                return View(AuthenticateActionName);
            }
            catch(System.Exception e)
            {
                // A settings or URL error while building the page is logged and turned into the
                // generic login failure.
                ExplicitLogger.AuthenticateFailed(e);
                return FailureView(ExplicitFormsMessages.LoginFailedErrorTextKey);
            }
        }
    }
}
