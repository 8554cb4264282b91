/*
 * Drives the explicit, forms-based sign-in conversation for a session. Each posting action
 * forwards the submitted form fields to GetResult with an ActionType. GetResult initialises the
 * session's explicit authenticator on first use and calls Authenticate. It then either finishes
 * login (primary token, auth cookie, resource token, success view) or returns the next XML form
 * with its postback rewritten to the matching action here. All authenticator, token and challenge
 * state lives on DaSessionState.AuthManager, which the base class's session-state filter assigns
 * before any action runs. GetResult logs and rethrows failures, and each public action except
 * Logout turns them into the shared failure view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Web.Mvc;
using System.Xml;
using Obrotro.DesktopAppliance.ConfigLoader;
using Obrotro.DesktopAppliance.Exceptions;
using Obrotro.DesktopAppliance.Logging;
using Obrotro.Web.AuthenticationManager;
using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DesktopAppliance.Controllers
{
    ///<summary>
    /// Handles explicit authentication and logoff
    ///</summary>
    public class AuthenticationController : DaControllerBase
    {
        /// <summary>
        /// Shared by all requests; SessionId is prefixed to each trace message so entries from
        /// concurrent sessions can be told apart.
        /// </summary>
        private static readonly TraceSource TraceSource = new TraceSource("Obrotro.DesktopAppliance.Authentication");
        private static readonly DesktopApplianceLogger Logger = new DesktopApplianceLogger(TraceSource);

        /// <summary>
        /// Entry point to try to login with authentication.
        /// </summary>
        public ActionResult Login()
        {
            try
            {
                // Starts the conversation by asking for the available authentication methods; no
                // form data is sent.
                return GetResult(ActionType.GetAuthenticationMethods, null);
            }
            catch
            {
                // Any exception, already classified and logged inside GetResult, becomes the
                // generic failure view.
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Tries login attempt on the desktop appliance.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="domain">The domain.</param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult LoginAttempt(string username, string domain)
        {
            try
            {
                AuthManager authManager = DaSessionState.AuthManager;
                // With no challenge yet, for example when LoginAttempt is posted before Login ran
                // in this session, a GetAuthenticationMethods round runs first. Its returned view
                // is discarded and only its effect on session state is kept.
                if (authManager.AuthChallenge == null)
                {
                    GetResult(ActionType.GetAuthenticationMethods, null);
                }

                if (!username.Contains("\\") && !string.IsNullOrEmpty(domain))
                {
                    username = domain + @"\" + username;
                }

                // The combined name is kept on the auth manager; the form post below still sends
                // the raw request fields.
                authManager.LogonUsername = username;

                return GetResult(ActionType.PostForms, GetFormParams());
            }
            catch
            {
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Sends the generic form.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult SendGenericForm()
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - Send generic form: called");
                // Postback target for GenericForms and any other form state without a dedicated
                // action; see CreateExplicitFormResponse.
                return GetResult(ActionType.PostGenericForm, GetFormParams());
            }
            catch
            {
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Changes the current users password.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult ChangePassword()
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - Change password: called");
                // Postback target when the authenticator reports the ChangePassword state.
                return GetResult(ActionType.ChangePassword, GetFormParams());
            }
            catch
            {
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Confirms a password change by supplying the current password as well as the new password.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult ChangePasswordConfirm()
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - Change password Confirm: called");
                // Postback target for the ConfirmChangePassword state.
                return GetResult(ActionType.ConfirmChangePassword, GetFormParams());
            }
            catch
            {
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Logs the current user out
        /// </summary>
        public ActionResult Logout()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + ": Logout: called");

            // Destroy the tokens
            AuthManager authManager = DaSessionState.AuthManager;
            // Token destruction is attempted only when a primary token exists, and a failure there
            // is logged without stopping the local logout.
            if (authManager.PrimaryToken != null)
            {
                try
                {
                    authManager.TokenManager.DestroyToken(authManager.PrimaryToken.Token);
                }
                catch (Exception e)
                {
                    Logger.LogLogoffFailure(e);
                }
            }

            // Local teardown runs whatever happened to the token. The session is abandoned and the
            // auth, CSRF and session-id cookies are expired, so the next request starts fresh.
            Session.Abandon();
            AuthCookie.Expire(HttpContext);
            CsrfToken.Expire(HttpContext);

            //using hardcoded value here to ensure compatibility if we change asp.net version
            CookieHelper.Clear(HttpContext, "ASP.NET_SessionId");

            TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + ": Logout: exiting");
            return View();
        }

        /// <summary>
        /// Sets up the auth failure view.
        /// </summary>
        /// <returns></returns>
        private ActionResult SetupAuthFailureView()
        {
            // Every failure cause yields the same LoginFailure view with the 'fatalerror' message;
            // the detailed reason exists only in the logs.
            ViewData["Message"] = "fatalerror";
            return View("LoginFailure");
        }

        /// <summary>
        /// Initialises the auth client.
        /// </summary>
        /// <exception cref="NullChallengeException">will be thrown if the auth client is unable to discern any authentication methods</exception>
        private void InitialiseAuthClient()
        {
            AuthManager auth = DaSessionState.AuthManager;
            ObneZoChallenge authChallenge = auth.AuthChallenge;

            // The challenge must already be on the auth manager. Its absence throws
            // NullChallengeException, which GetResult logs as a protocol enumeration failure.
            if (authChallenge == null)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0,
                                       SessionId +
                                       " - GetProtocolInformationForChallenge: There is no challenge!");
                throw new NullChallengeException();
            }

            // Only the first challenge location is used, so the challenge must list at least one.
            auth.TokenManager.Initialise(authChallenge.Locations[0]);

            // The configured token lifetime serves as both enumerator timeouts and as the
            // authenticator's timeout.
            TimeSpan timeout = Configuration.GetConfiguration().Authentication.TokenLifeTime;
            IProtocolEnumerator protocolEnumerator = auth.ProtocolEnumerator;
            protocolEnumerator.Initialise(authChallenge, timeout, timeout, null);
            protocolEnumerator.GetProtocolListForService();

            // CustomForms is preferred and ExplicitForms is the fallback. A protocol found with an
            // empty Location counts as missing, and the exception names ExplicitForms even when
            // both were tried.
            var explicitForms = auth.ProtocolEnumerator.FindProtocol("CustomForms");

            if (explicitForms == null || string.IsNullOrEmpty(explicitForms.Location))
            {
                explicitForms = auth.ProtocolEnumerator.FindProtocol("ExplicitForms");
            }

            if (explicitForms == null || string.IsNullOrEmpty(explicitForms.Location))
            {
                throw new ProtocolNotAvailableException("ExplicitForms");
            }

            // Realm and request URI come from the enumerator's token-for-service challenge, and
            // the user's request languages are passed along.
            auth.AuthClient.Initialise(explicitForms.Protocol, explicitForms.Location,
                                             protocolEnumerator.TokenForServiceChallenge.Realm,
                                             protocolEnumerator.TokenForServiceChallenge.RequestUri.AbsoluteUri,
                                             timeout,
                                             RequestLanguages.GetUserLanguages());
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="postParams">The post params.</param>
        /// <returns></returns>
        /// <exception cref="NullChallengeException">will be thrown if the auth client is unable to discern any authentication methods</exception>
        /// <exception cref="DSSessionExpiryException">The <see cref="DSSessionExpiryException"/></exception>
        /// <exception cref="Exception"><see cref="Exception"/></exception>
        /// <exception cref="FormsParserException"></exception>
        private ActionResult GetResult(ActionType type, Dictionary<string, string> postParams)
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " authentication attempt (" + type + "): calling Auth Service to login");

                AuthManager authManager = DaSessionState.AuthManager;
                // The direct cast requires the session's AuthClient to be an
                // ExplicitAuthenticator. Any other type throws InvalidCastException, which lands
                // in the general-failure branch below.
                var explicitAuthenticator = ((ExplicitAuthenticator)authManager.AuthClient);

                // On the first call in a session, resources are requested before
                // InitialiseAuthClient, which throws if the auth manager still has no challenge.
                if (!explicitAuthenticator.Initialised)
                {
                    DaSessionState.ResourcesEnumerator.GetResources();
                    InitialiseAuthClient();
                }

                LoginRet loginRet = explicitAuthenticator.Authenticate(type, postParams);

                // TokensRequired ends the login, the six listed form states return the next form,
                // and any other state is treated as an authentication failure.
                switch (loginRet.State)
                {
                    case ExplicitState.TokensRequired:
                        {
                            TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - LoginAttempt: got primary token, calling Auth Service to get resource token");

                            // The auth cookie and primary token are stored before the resource
                            // token is requested.
                            AuthCookie.Set(HttpContext);

                            authManager.PrimaryToken = loginRet.TokenResponse;

                            ObneZoChallenge authChallenge;
                            // A non-null challenge back from the resources service URL means the
                            // primary token was refused; its reason becomes the exception message
                            // written to the log.
                            authManager.RequestToken(DaSessionState.ResourcesServiceUrl, out authChallenge);

                            if (authChallenge != null)
                            {
                                throw new InvalidPrimaryTokenException(authChallenge.Reason);
                            }

                            TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - LoginAttempt: got resource token, returning success");
                            TraceSource.Flush();

                            ViewData["Success"] = "true";
                            // Both flags reach the view as strings; MultiDesktop reflects the
                            // Resources.ShowMultiDesktop setting.
                            ViewData["MultiDesktop"] = Configuration.GetConfiguration().Resources.ShowMultiDesktop ? "true" : "false";

                            return View("LoginSuccess");
                        }

                    case ExplicitState.GetAuthenticationMethods:
                    case ExplicitState.PostForms:
                    case ExplicitState.ResetPassword:
                    case ExplicitState.ChangePassword:
                    case ExplicitState.GenericForms:
                    case ExplicitState.ConfirmChangePassword:
                        {
                            TraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - LoginAttempt: got resource token, returning success");
                            TraceSource.Flush();
                            SetExplicitAuthProtocolHeader(explicitAuthenticator);
                            return CreateExplicitFormResponse(loginRet);
                        }
                    default:
                        {
                            var ex = new ExplicitAuthenticationFailure();
                            // The numeric state is attached so the log shows which unexpected
                            // state came back.
                            ex.Data["ExplicitResult.State"] = (int)loginRet.State;
                            throw ex;
                        }
                }
            }
            catch (Exception ex)
            {
                // Request URL and ActionType are attached to the exception data for the logger; an
                // ActionType already set by lower code is kept.
                if (Request != null && Request.Url != null)
                    ex.Data["AuthenticationControllerRequestUrl"] = Request.Url.ToString();
                if (!ex.Data.Contains("ActionType"))
                    ex.Data["ActionType"] = type;
                string reason = null;
                // Tests run top to bottom and the first match wins, so an exception type that
                // derives from a listed one must be tested before it.
                if (ex is DSSessionExpiryException)
                {
                    reason = "The DS session expired during a part of explicit authentication that could not be recovered from... See log for more details.";
                }
                else if (ex is InvalidPrimaryTokenException)
                {
                    reason = ex.Message;
                    Logger.LogInvalidPrimaryToken(ex);
                }
                else if (ex is WebException)
                {
                    reason = "A WebException occurred... See log for more details.";
                    Logger.LogNetworkFailureDuringAuthentication(ex as WebException);
                }
                else if (ex is ProtocolNotAvailableException)
                {
                    reason = "A required auth protocol is unavailable... See log for more details.";
                    Logger.LogExplicitProtocolNotAvailable(ex as ProtocolNotAvailableException);
                }
                else if (ex is NullChallengeException)
                {
                    reason = "A null challenge was received during protocol enumeration... See log for more details.";
                    Logger.LogNullChallengeDuringProtocolEnumeration(ex as NullChallengeException);
                }
                else if (ex is UnknownFormException)
                {
                    reason = "An unknown form was received... See log for more details.";
                    Logger.LogUnexpectedResponseDuringAuthentication(ex);
                }
                else if (ex is ExplicitAuthenticationFailure)
                {
                    reason = "The error response code was error or an unhandled status code was returned by the forms parser.";
                    Logger.LogUnexpectedResponseDuringAuthentication(ex);
                }
                else if (ex is RequestTokenResponseException)
                {
                    reason = "A badly formed or invalid token string was received ... See log for more details.";
                    Logger.LogUnexpectedResponseDuringAuthentication(ex);
                }
                else if (ex is UnexpectedResponseContentTypeException) {
                    reason = "An unknown response type was received during explicit authentication... See log for more details.";
                    Logger.LogUnexpectedResponseDuringAuthentication(ex);
                }
                else if (ex is ArgumentException)
                {
                    reason = "An ArgumentException occurred... See log for more details.";
                    Logger.LogGeneralFailureDuringAuthentication(ex);
                }
                else if (ex is ExplicitClientNotInitializedException)
                {
                    reason = "The auth client has not been initialized. - Was login actually called first?";
                    Logger.LogGeneralFailureDuringAuthentication(ex);
                }
                else
                {
                    // The reason includes the full exception text, stack trace included.
                    reason = "Unhandled exception type occurred: " + ex;
                    Logger.LogGeneralFailureDuringAuthentication(ex);
                }
                TraceSource.TraceEvent(TraceEventType.Error, 0, SessionId + " - Auth failure due to: " + reason);
                TraceSource.Flush();
                // A bare throw keeps the original stack trace; the calling action decides the
                // response.
                throw;
            }
        }

        /// <summary>
        /// Creates the form response based on the supplied data.
        /// The data contains state, page content and request parameters.
        /// </summary>
        /// <param name="loginRet">The login ret.</param>
        private ContentResult CreateExplicitFormResponse(LoginRet loginRet)
        {
            // Get postback node before inner xml is retreived
            XmlDocument formsResponse = loginRet.FormsResponse;

            // The response elements live in this namespace, so the XPath needs a prefix bound to
            // it.
            var nsmgr = new XmlNamespaceManager(formsResponse.NameTable);
            nsmgr.AddNamespace("ag", "http://obrotro.com/authentication/response/1");

            XmlNode postbackNode = formsResponse.SelectSingleNode("/ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:PostBack", nsmgr);

            // Without a PostBack node the form cannot be routed back to this controller, so
            // parsing fails.
            if (postbackNode == null || postbackNode.OwnerDocument == null)
            {
                throw new FormsParserException("postback url");
            }

            if (Request == null || Request.Url == null)
                throw new NullReferenceException("Controller.Request.Url");

            string postBackLocation;

            // Each form state is routed back to the action that posts its ActionType.
            // ConfirmChangePassword goes to ChangePasswordConfirm, ChangePassword to
            // ChangePassword, PostForms to LoginAttempt and ResetPassword to Login. Everything
            // else, including GetAuthenticationMethods and GenericForms, goes to SendGenericForm.
            switch (loginRet.State)
            {
                case ExplicitState.ConfirmChangePassword:
                    postBackLocation = Url.Action("ChangePasswordConfirm", "Authentication");
                    break;
                case ExplicitState.ChangePassword:   
                    postBackLocation = Url.Action("ChangePassword", "Authentication");
                    break;
                case ExplicitState.PostForms:
                    postBackLocation = Url.Action("LoginAttempt", "Authentication");
                    break;
                case ExplicitState.ResetPassword:
                    postBackLocation = Url.Action("Login", "Authentication");
                    break;
                default:
                    postBackLocation = Url.Action("SendGenericForm", "Authentication");
                    break;
            }

            var applicationRelativeUrlResolver = new ApplicationRelativeUrlResolver(Request.ApplicationPath);
            // The URL is made relative to the application path before it replaces the postback
            // text.
            postbackNode.InnerText = applicationRelativeUrlResolver.ToRelativePath(postBackLocation);

            // The whole owner document, now carrying the new postback, is returned with the
            // content type the authenticator reported.
            return new ContentResult
            {
                Content = postbackNode.OwnerDocument.InnerXml,
                ContentType = loginRet.FormsResponseType
            };
        }

        /// <summary>
        /// Gets the form params.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetFormParams()
        {
            // Keys with several values come back comma-joined by the form collection, so 'a=1&a=2'
            // gives 'a' the value '1,2'.
            var ret = new Dictionary<string, string>();
            foreach (string key in Request.Form)
            {
                ret[key] = Request.Form[key];
            }
            return ret;
        }

        private void SetExplicitAuthProtocolHeader(IExplicitAuthenticator explicitAuthenticator)
        {
            // The header is added only when the authenticator has a protocol name.
            if (!string.IsNullOrEmpty(explicitAuthenticator.ProtocolName))
                Response.AppendHeader("X-Obrotro-ExplicitAuthProtocol", explicitAuthenticator.ProtocolName);
        }
    }
}
