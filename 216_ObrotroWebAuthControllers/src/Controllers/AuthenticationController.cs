/*
 * Runs sign-in for the web receiver and turns each outcome into either a view, a forms XML reply
 * or a challenge result. Login loads the protocol list for the stored challenge, picks explicit
 * forms or AG single sign-on from configuration or from which protocols exist, and then either
 * returns the first server form or signs in straight away. Later posts from those forms
 * (LoginAttempt, SendGenericForm and the change-password actions) send the form fields through
 * GetResult, which calls AuthManager.AuthClient.Authenticate and branches on the returned state.
 * Per-user state lives in AuthManager (primary token, current challenge, credential update info,
 * display name), so Login must run before the follow-up actions. Failures end in the AuthFailure
 * view with "sessiontimeout" or "fatalerror", and Logoff destroys the token and clears the session
 * and cookies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.AG;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Authentication.TokenManager;
using Obrotro.DeliveryServicesClients.TokenValidation;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.AuthControllers.Attributes;
using Obrotro.Web.AuthControllers.Exceptions;
using Obrotro.Web.AuthControllers.Logging;
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.Web.AuthControllers.Properties;
using Obrotro.Web.AuthControllers.Helpers;
using Obrotro.Web.DeliveryServicesProxy;
using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.Proxy.Filters;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.StoreProxy.Attributes;
using Obrotro.Web.StoreProxy.Models;
using System.ComponentModel;
using Obrotro.Web.PerformanceCounters;

namespace Obrotro.Web.AuthControllers.Controllers
{
   /// <summary>
   /// The class-level attributes apply to every action unless an action overrides them, as Index
   /// does when it turns off HTTPS and CSRF validation. The consumer properties below are settable
   /// members from the implemented interfaces; this class only reads them.
   /// </summary>
   [Localizable(false)]
   [OutputCache(CacheProfile = "NoCache")]
   [StoreProxyStateConsumer]
   [AuthManagerConsumer]
   [IsUsingHttps]
   [CsrfToken]
   public class AuthenticationController : Controller
            , IAGAuthenticatorConsumer
            , IExplicitAuthenticatorConsumer
            , IProtocolEnumeratorConsumer
            , IAuthManagerConsumer
            , ITokenManagerConsumer
            , IStoreProxyStateConsumer
            , IAuthTokenProvider
            , ITokenClaimsEnumeratorConsumer
   {
      /// <summary>
      /// One static source shared by all requests and instances; listeners are matched to it by
      /// this name in configuration.
      /// </summary>
      private static readonly TraceSource AuthTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Authentication");
      /// <summary>
      /// Writes the typed failure entries to the same trace source as the verbose traces, so both
      /// appear in one log.
      /// </summary>
      private static readonly AuthManagerLogger Logger = new AuthManagerLogger(AuthTraceSource);

      #region Properties (8)

      // IAGAuthenticatorConsumer
      public IAGAuthenticator AGAuthenticator { get; set; }

      // IExplicitAuthenticatorConsumer
      public IExplicitAuthenticator ExplicitAuthenticator { get; set; }

      // IProtocolEnumeratorConsumer
      public IProtocolEnumerator ProtocolEnumerator { get; set; }

      // IAuthManagerConsumer
      public AuthManager AuthManager { get; set; }

      // ITokenManagerConsumer
      public ITokenManager TokenManager { get; set; }

      // IStoreProxyStateConsumer
      public StoreProxyState StoreProxyState { get; set; }

      // ITokenClaimsEnumeratorConsumer
      public ITokenClaimsEnumerator TokenClaimsEnumerator { get; set; }

      /// <summary>
      /// Read from configuration on each access. It is the key for the resources-service token that
      /// LoginAttempt checks and GetResourcesServiceToken requests.
      /// </summary>
      public string ResourcesServiceUrl
      {
         get { return ConfigLoader.Configuration.GetServerSettings().ResourcesService.Url; }
      }

      #endregion Properties

      #region Action Methods (10)

      //
      // GET: /Authentication/
      [IsUsingHttps(Validate = false)]
      [CsrfToken(Validate = false)]
      public ActionResult Index()
      {
         // Do nothing, in some versions of IIS this returns a 404 even though the controller
         // has been called but IIS did actually end up at the default document of the authentication
         // virtual directory.
         return new EmptyResult();
      }

      /// <summary>
      /// Called to perform the initial login. Depending on the authentication mode, explicit or
      /// AG, and depending on the protocols that have been loaded from the DS this call will
      /// use those protocols to direct authentication to explicit or AG authentication.        
      /// </summary>
      [ExplicitAuthenticatorConsumer]
      [TokenManagerConsumer]
      [ProtocolEnumeratorConsumer]
      [AGAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult Login()
      {
         // Every switch branch either assigns this or throws, and the catch assigns it too, so
         // Login always returns a result and never lets an exception escape.
         ActionResult result;
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - Login: called");
            // Must come before GetAuthenticationMode, because when the configured mode is None
            // that method asks ProtocolEnumerator for a protocol and needs the list loaded here.
            GetProtocolInformationForChallenge();

            AuthenticationMode authenticationMode = GetAuthenticationMode();

            switch (authenticationMode)
            {
               case AuthenticationMode.Explicit:
                  AuthTraceSource.TraceInformation(SessionId + " - Login: is doing an Explicit login");
                  result = DoExplicitLogin();
                  break;

               case AuthenticationMode.AGSSO:
                  AuthTraceSource.TraceInformation(SessionId + " - Login: is doing an AGSSO login");
                  result = DoAGSSOLogin();
                  break;

               default:
                  // Cast to int so an unnamed enum value still shows in the log as a number, for
                  // example 7 becomes "7", whatever the server culture.
                  string modeValue = ((int) authenticationMode).ToString(CultureInfo.InvariantCulture);
                  AuthTraceSource.TraceInformation(SessionId +
                                                   " - Login: the authentication mode was not determined or a new unhandled value: " +
                                                   modeValue);
                  // Caught just below, so an unknown mode ends in the "fatalerror" failure view
                  // and not an unhandled error.
                  throw new IndexOutOfRangeException("authenticationMode: " + modeValue);
            }
         }
         catch (Exception ex)
         {
            // Only a DSSessionExpiryException gives the "sessiontimeout" message; every other
            // exception gives "fatalerror".
            result = SetupAuthFailureView(ex);
         }
         return result;
      }


      [TokenManagerConsumer]
      [ProtocolEnumeratorConsumer]
      [ValidateInput(false)]
      [ExplicitAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult LoginAttempt(string username, string domain)
      {
         // The using block disposes the counter on every exit, including the early returns and the
         // catch below.
         using (LoginAttemptPerformanceCounter loginAttemptPerformanceTimer = new LoginAttemptPerformanceCounter())
         {
            // Prefixes the domain only when the user typed none. For example "jsmith" with domain
            // "CORP" becomes "CORP\jsmith", while "CORP\jsmith" or an empty domain leaves the name
            // as typed.
            if (!username.Contains("\\") && !string.IsNullOrEmpty(domain))
            {
               username = domain + "\\" + username;
            }
            // Stored HTML-encoded. GetUserName returns this stored value as its fallback when it
            // cannot read the display name.
            AuthManager.LogonUsername = HttpUtility.HtmlEncode(username);
            // A cached resources-service token together with a valid primary token means this
            // session has already signed in.
            var currentToken = AuthManager.GetTokenString(ResourcesServiceUrl);
            if (AuthManager.PrimaryToken != null && AuthManager.PrimaryToken.IsValid && currentToken != null)
            {
               // The client has double submitted the form or has attempted to
               // re-authenticating with a pre-existing session cookie
               return SetupAuthFailureView(null);
            }
            else if (AuthManager.AuthChallenge == null)
            {
               // The client has submitted the login form rather than performing a POST
               // to either Login (for explicit) or AG / AGSSO.
               // This is similar to the first check except that this is happening when
               // the client has no existing primary token.
               return SetupAuthFailureMessageView("sessiontimeout");
            }

            // The two guards above run outside the try, so only the authentication call itself has
            // its exceptions turned into the failure view.
            try
            {
               AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                          SessionId + " - LoginAttempt: called");
               // GetResult logs and rethrows its failures, and the catch below converts them into
               // the failure view.
               return GetResult(ActionType.LoginAttempt, GetFormParams());
            }
            catch (Exception ex)
            {
               return SetupAuthFailureView(ex);
            }
         }
      }

      [TokenManagerConsumer]
      [ProtocolEnumeratorConsumer]
      [ExplicitAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult GetChangeCredentialForm()
      {
         AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                    SessionId +
                                    ": GetChangeCredentialForm: getting change password form from DS.");

         // Without a credential update URL there is nothing to request the form from, so this
         // fails before any service call.
         if (AuthManager.CredentialUpdateInfo == null ||
             string.IsNullOrEmpty(AuthManager.CredentialUpdateInfo.CredentialUpdateUrl))
         {
            return SetupAuthFailureView(new Exception(Resources.CredentialUpdateLookupFailedMessage));
         }

         // With no usable primary token, a challenge result is returned instead of the failure
         // view, so the client is asked to authenticate again.
         if (AuthManager.PrimaryToken == null || AuthManager.PrimaryToken.IsValid == false)
         {
            return new WebReceiverChallenge();
         }

         AuthenticationMode authMode = GetAuthenticationMode();
         Authentication authenticationSettings;
         // In AGSSO mode Login goes through DoAGSSOLogin, which never calls
         // InitialiseExplicitClient, so the explicit authenticator is set up here first. In
         // Explicit mode DoExplicitLogin has already done this.
         if (authMode == AuthenticationMode.AGSSO)
         {
            authenticationSettings = ConfigLoader.Configuration.GetServerSettings().Authentication;
            InitialiseExplicitClient(ExplicitAuthenticator, ProtocolEnumerator,
                                     authenticationSettings.TokenLifeTime);
         }

         // Whatever token is cached for the credential update URL. It may be stale, and the loop
         // replaces it whenever the service challenges.
         string changeCredentialsToken = AuthManager.GetTokenString(AuthManager.CredentialUpdateInfo.CredentialUpdateUrl);

         AuthTraceSource.TraceInformation(SessionId +
                                          " - GetChangeCredentialForm: calling DS to get change password form");

         LoginRet explicitResult;
         string userLanguages = RequestLanguages.GetUserLanguages();

         // The request is repeated until the service stops challenging. Each challenge discards
         // the cached change-credential token and tries to get a new one from the primary token.
         // If the new response is missing or invalid, the failure view is returned.
         do
         {
            // Cleared on each pass so AuthManager.AuthChallenge only ever holds the challenge from
            // the latest response.
            AuthManager.AuthChallenge = null;
            // Headers are rebuilt from the current request on each pass and forwarded with the
            // form request.
            Dictionary<string, string> headers = HeadersHelper.GetHeadersToForwardToDS(Request);
            explicitResult = AuthManager.AuthClient.GetChangeCredentialsForm(AuthManager.CredentialUpdateInfo.CredentialUpdateUrl, changeCredentialsToken, headers);
            if (explicitResult.Challenge != null)
            {
               // The rejected token is dropped from the cache before a replacement is requested.
               AuthManager.RemoveToken(AuthManager.CredentialUpdateInfo.CredentialUpdateUrl);
               AuthManager.AuthChallenge = explicitResult.Challenge;
               // Defaults to 20 minutes when there is no session or its timeout is not positive. A
               // session timeout of 30 gives 30.
               int sessionTimeout = 20;
               if (Session != null && Session.Timeout > 0)
               {
                  sessionTimeout = Session.Timeout;
               }
               AuthTraceSource.TraceInformation(SessionId +
                                                   " - GetChangeCredentialForm: The request was challenged.");
               // Exchanges the primary token for a new change-credential token. The loop ends only
               // when a response comes back unchallenged, or when this exchange fails and the
               // failure view is returned.
               var primaryTokenRequestTokenResponse = AuthManager.AuthClient.GetTokenForChangePassword(explicitResult.Challenge, userLanguages, sessionTimeout, AuthManager.PrimaryToken.Token);
               if (primaryTokenRequestTokenResponse != null && primaryTokenRequestTokenResponse.IsValid)
               {
                  changeCredentialsToken = primaryTokenRequestTokenResponse.Token;
               }
               else
               {
                  return SetupAuthFailureView(null);
               }
            }
         } while (explicitResult.Challenge != null);

         // The protocol header must be added before the form content result is returned.
         SetExplicitAuthProtocolHeader(ExplicitAuthenticator);
         return CreateExplicitFormResponse(explicitResult);
      }


      [TokenManagerConsumer]
      [ProtocolEnumeratorConsumer]
      [ValidateInput(false)]
      [ExplicitAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult SendGenericForm()
      {
         // Sends every posted field to the service unchanged. ValidateInput(false) stops ASP.NET
         // request validation from rejecting fields that contain markup-like characters, such as
         // some passwords.
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       SessionId + " - Send generic form: called");
            return GetResult(ActionType.SendGenericForm, GetFormParams());
         }
         catch (Exception ex)
         {
            return SetupAuthFailureView(ex);
         }
      }

      [TokenManagerConsumer]
      [ProtocolEnumeratorConsumer]
      [ValidateInput(false)]
      [ExplicitAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult ChangePasswordConfirm()
      {
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       SessionId + " - Change password Confirm: called");
            // Uses the ChangePasswordConfirm action type. On success, GetResult uses this type to
            // destroy the old primary token and flush the service tokens.
            return GetResult(ActionType.ChangePasswordConfirm, GetFormParams());
         }
         catch (Exception ex)
         {
            return SetupAuthFailureView(ex);
         }
      }

      [TokenManagerConsumer]
      [ProtocolEnumeratorConsumer]
      [ExplicitAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      [ValidateInput(false)]
      public ActionResult ChangePassword()
      {
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       SessionId + " - Change password: called");
            // Posted from the form that CreateExplicitFormResponse points at this action for the
            // ChangePasswordForm state.
            return GetResult(ActionType.ChangePassword, GetFormParams());
         }
         catch (Exception ex)
         {
            return SetupAuthFailureView(ex);
         }
      }

      [TokenManagerConsumer]
      [ExplicitAuthenticatorConsumer]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult CancelChangePassword()
      {
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " - Change password: called");
            // Cancel sends no form fields; the action type alone tells the service to abandon the
            // change.
            return GetResult(ActionType.CancelChangePassword, null);
         }
         catch (Exception ex)
         {
            return SetupAuthFailureView(ex);
         }
      }

      [TokenClaimsEnumeratorConsumer]
      [ProtocolEnumeratorConsumer]
      [AuthCookie]
      [AuthToken]
      [AcceptVerbs(HttpVerbs.Post)]
      public ActionResult GetUserName()
      {
         // The display name is looked up once and cached in AuthManager.UserDisplayName, so later
         // calls skip the token validation service.
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + ": GetUserName: called");

            // Query the token validation service if necessary
            if (string.IsNullOrEmpty(AuthManager.UserDisplayName))
            {
               AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                          SessionId +
                                          ": GetUserName: getting user name from the Token Validation Service.");

               string tokenservice = ConfigLoader.Configuration.GetServerSettings().TokenValidationService.Url;

               // Gets the validation service's challenge and stores it in AuthManager before a
               // token for that service is requested.
               ObneZoChallenge authChallenge = TokenClaimsEnumerator.GetValidationServiceChallenge(tokenservice);
               AuthManager.AuthChallenge = authChallenge;

               // A short five-minute lifetime, because the token is only used for this one claims
               // lookup.
               TimeSpan ts = TimeSpan.FromMinutes(5);
               ObneZoChallenge authChallengeForValidationService;
               RequestTokenResponse tokenForValidationService = AuthManager.RequestToken(tokenservice, ts,
                                                                               out authChallengeForValidationService);
               // A challenge here means the current sign-in is not enough for the validation
               // service. A challenge result of type AuthChallenge tells the client to
               // authenticate again.
               if (authChallengeForValidationService != null)
               {
                  var wrChallenge = new WebReceiverChallenge();
                  wrChallenge.ChallengeType = WebReceiverChallengeType.AuthChallenge;
                  return wrChallenge;
               }
               Principal principal = TokenClaimsEnumerator.GetClaimsPrinciple(tokenservice, tokenForValidationService.Token);
               string displayName = principal.GetDisplayName();
               // Falls back to the identity name when the principal has no display name.
               string displayNameOrName = displayName ?? principal.Identity.Name;

               AuthManager.UserDisplayName = displayNameOrName;
            }

            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + ": GetUserName: exiting");
            return Content(AuthManager.UserDisplayName, "text");
         }
         catch (Exception ex)
         {
            // Any failure is logged, and the name stored by LoginAttempt is returned instead, so
            // the caller still gets text.
            Logger.LogUserNameFailure(ex);
            return Content(AuthManager.LogonUsername, "text");
         }

      }

      [AcceptVerbs(HttpVerbs.Post)]
      [AuthCookie]
      [ProtocolEnumeratorConsumer]
      [TokenManagerConsumer]
      public ActionResult Logoff()
      {
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + ": Logoff: called");

            // A failure to destroy the token is caught on its own here, so the session and cookies
            // below are still cleared.
            if (AuthManager.PrimaryToken != null)
            {
               try
               {
                  TokenManager.DestroyToken(AuthManager.PrimaryToken.Token);
               }
               catch (Exception ex)
               {
                  Logger.LogLogoffFailure(ex);
               }
            }
            // Local sign-out state is torn down in this order: session, CSRF token, auth cookie,
            // then the ASP.NET session cookie. Only an exception in these steps leads to the 500
            // result.
            Session.Abandon();
            CsrfToken.Expire(HttpContext);
            AuthCookie.Expire(HttpContext);
            CookieHelper.Clear(HttpContext, "ASP.NET_SessionId");
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + ": Logoff: exiting");
            return new AuthenticationLogoffActionResult();
         }
         catch (Exception ex)
         {
            Logger.LogLogoffFailure(ex);
            return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
         }
      }


      #endregion ActionMethods

      #region Methods (15)

      // IAuthTokenProvider
      [NonAction]
      public RequestTokenResponse GetAuthToken()
      {
         // Gets the AuthManager from the HttpContext through the static lookup rather than from
         // the injected property. NonAction keeps MVC from routing requests to this public method.
         AuthManager authManager = AuthManager.GetAuthManager(HttpContext);
         return authManager.PrimaryToken;
      }

      /// <summary>
      /// Initialises the explicit client, then sends a Login call with no form fields so the
      /// service returns its first form.
      /// </summary>
      private ActionResult DoExplicitLogin()
      {
         AuthTraceSource.TraceInformation(SessionId + " - Login: is doing an Explicit Forms login");
         var authenticationSettings = ConfigLoader.Configuration.GetServerSettings().Authentication;
         InitialiseExplicitClient(ExplicitAuthenticator, ProtocolEnumerator,
                                  authenticationSettings.TokenLifeTime);

         return GetResult(ActionType.Login, null);
      }

      /// <summary>
      /// Prefers the "CustomForms" protocol and falls back to "ExplicitForms"; a choice with an
      /// empty Location counts as absent.
      /// </summary>
      private void InitialiseExplicitClient(IExplicitAuthenticator explicitAuthenticator,
                                            IProtocolEnumerator protocolsClient, TimeSpan tokenLifeTime)
      {
         try
         {
            if (explicitAuthenticator == null)
            {
               throw new ArgumentNullException("explicitAuthenticator");
            }

            if (protocolsClient == null)
            {
               throw new ArgumentNullException("protocolsClient");
            }

            RequestTokenChoice choice = protocolsClient.FindProtocol("CustomForms");
            if (choice == null || string.IsNullOrEmpty(choice.Location))
            {
               choice = protocolsClient.FindProtocol("ExplicitForms");
            }

            // If neither protocol is usable, the exception below is caught in this method and only
            // logged. Initialise is then never called, and the method returns normally.
            if (choice == null || string.IsNullOrEmpty(choice.Location))
            {
               throw new ProtocolNotAvailableException("ExplicitForms");
            }

            // The realm and request URI come from the challenge loaded by
            // GetProtocolInformationForChallenge, so that method must have run first.
            explicitAuthenticator.Initialise(choice.Protocol, choice.Location, protocolsClient.TokenForServiceChallenge.Realm,
                                             protocolsClient.TokenForServiceChallenge.RequestUri.AbsoluteUri, tokenLifeTime,
                                             RequestLanguages.GetUserLanguages());
         }
         catch(ProtocolNotAvailableException pe)
         {
            // This is not an error, simply means the protocol is not available
            Logger.LogExplicitProtocolNotAvailable(pe);
         }
         catch (Exception e)
         {
            Logger.LogFailureToInitialiseExplicitClient(e);
            // Any failure other than a missing protocol is logged and rethrown to the calling
            // action.
            throw;
         }
      }

      /// <summary>
      /// Makes one round trip to the auth service and maps the returned state to a result. Every
      /// exception is given context data, traced with a reason and rethrown unchanged for the
      /// calling action to convert.
      /// </summary>
      private ActionResult GetResult(ActionType type, Dictionary<string, string> postParams)
      {
         LoginRet explicitResult;

         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       SessionId + " authentication attempt (" + type +
                                       "): calling Auth Service to login");
            explicitResult = AuthManager.AuthClient.Authenticate(type, postParams);               

            switch (explicitResult.State)
            {
               // On success the steps run in this order: set the auth cookie; after a password
               // change, discard the old tokens; store the new primary token; reset the challenge;
               // then prove the token by getting a resources-service token.
               case ExplicitState.AuthenticationSucceeded:
                  AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                             SessionId +
                                             " - LoginAttempt: got primary token, calling Auth Service to get resource token");

                  // Good to go, got the token.
                  IntialiseSession();

                  // If we have gone through change password flow, clear the old auth tokens.
                  if (type == ActionType.ChangePasswordConfirm 
                     && AuthManager.PrimaryToken != null 
                     && !string.IsNullOrEmpty(AuthManager.PrimaryToken.Token))
                  {
                     // After a password change the old primary token is destroyed on the server. A
                     // failure there is ignored so that sign-in can still complete.
                     string storefrontToken = AuthManager.PrimaryToken.Token;
                     try
                     {
                        TokenManager.DestroyToken(storefrontToken);
                     }
                     catch
                     {
                        // Ignore error if storefront token cannot be destroyed
                     }
                     // Cached service tokens were issued under the old primary token, so they are
                     // flushed together with the challenge.
                     AuthManager.FlushServiceTokens();
                     AuthManager.AuthChallenge = null;
                  }

                  AuthManager.PrimaryToken = explicitResult.TokenResponse;
                  // Replaces whatever challenge the form exchange left with the challenge held in
                  // StoreProxyState.
                  AuthManager.AuthChallenge = StoreProxyState.AuthChallenge;


                  ObneZoChallenge resourceChallenge;
                  // A returned challenge means the resources service did not accept the new
                  // primary token. It becomes an InvalidPrimaryTokenException carrying the reason,
                  // which the catch below logs.
                  GetResourcesServiceToken(out resourceChallenge);
                  if (resourceChallenge != null)
                  {
                     throw new InvalidPrimaryTokenException(resourceChallenge.Reason);
                  }

                  AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                             SessionId +
                                             " - LoginAttempt: got resource token, returning success");
                  AuthTraceSource.Flush();

                  return SuccessView(AuthenticationMode.Explicit, AuthManager.CredentialUpdateInfo);

               // Each interactive state goes back to the client as forms XML, with postback URLs
               // rewritten for this application.
               case ExplicitState.LoginForm:
               case ExplicitState.CredentialMismatch:
               case ExplicitState.ChangePasswordConfirm:
               case ExplicitState.ChangePasswordForm:
               case ExplicitState.ChangePasswordRequired:
               case ExplicitState.ChangePasswordCancelled:
               case ExplicitState.VerificationRequired:
               case ExplicitState.FailureMessage:
               case ExplicitState.GenericForm:
                  SetExplicitAuthProtocolHeader(ExplicitAuthenticator);
                  return CreateExplicitFormResponse(explicitResult);

               // ReusedToken returns the service's XML as it is, without postback rewriting or the
               // protocol header.
               case ExplicitState.ReusedToken:
                  return new ContentResult
                            {
                               Content = explicitResult.FormsResponse.InnerXml,
                               ContentType = explicitResult.FormsResponseType
                            };

               // Just in case some unkown thing happens...
               default:

                  // Just adding some more information...
                  ExplicitAuthenticationFailure explicitAuthenticationFailure =
                     new ExplicitAuthenticationFailure();
                  // The state is stored as an int so an unknown value still shows in the logged
                  // exception data.
                  explicitAuthenticationFailure.Data["ExplicitResult.State"] = (int)explicitResult.State;
                  throw explicitAuthenticationFailure;
            }
         }
         catch (Exception ex)
         {
            // Request details are attached to the exception before it is rethrown. An ActionType
            // already set deeper down is kept rather than overwritten.
            if (Request != null && Request.Url != null)
            {
               ex.Data["AuthenticationControllerRequestUrl"] = Request.Url.ToString();
            }

            if (!ex.Data.Contains("ActionType"))
            {
               ex.Data["ActionType"] = type;
            }

            string failureResason;

            // The first matching branch wins, so order matters. For example an
            // ArgumentNullException matches the ArgumentException branch. A
            // DSSessionExpiryException is only traced here, and SetupAuthFailureView later maps it
            // to "sessiontimeout".
            if (ex is DSSessionExpiryException)
            {
               failureResason =
                  "The DS session expired during a part of explicit authentication that could not be recovered from... See log for more details.";
            }
            else if (ex is InvalidPrimaryTokenException)
            {
               failureResason = ex.Message;
               Logger.LogInvalidPrimaryToken(ex);
            }
            else if (ex is WebException)
            {
               failureResason = "A WebException occurred... See log for more details.";
               Logger.LogNetworkFailureDuringAuthentication(ex as WebException);
            }
            else if (ex is UnknownFormException)
            {
               failureResason = "An unknown form was received... See log for more details.";
               Logger.LogUnexpectedResponseDuringAuthentication(ex);
            }
            else if (ex is ExplicitAuthenticationFailure)
            {
               failureResason =
                  "The error response code was error or an unhandled status code was returned by the forms parser.";
               Logger.LogUnexpectedResponseDuringAuthentication(ex);
            }
            else if (ex is RequestTokenResponseException)
            {
               failureResason = "A badly formed or invalid token string was received ... See log for more details.";
               Logger.LogUnexpectedResponseDuringAuthentication(ex);
            }
            else if (ex is UnexpectedResponseContentTypeException)
            {
               failureResason =
                  "An unknown response type was received during explicit authentication... See log for more details.";
               Logger.LogUnexpectedResponseDuringAuthentication(ex);
            }
            else if (ex is ArgumentException )
            {
               failureResason = "An ArgumentException occurred... See log for more details.";
               Logger.LogGeneralFailureDuringAuthentication(ex);
            }
            else if (ex is ExplicitClientNotInitializedException)
            {
               failureResason = "The auth client has not been initialized. - Was login actually called first?";
               Logger.LogGeneralFailureDuringAuthentication(ex);
            }
            else
            {
               failureResason = "Unhandled exception type occurred: " + ex.ToString();
               Logger.LogGeneralFailureDuringAuthentication(ex);
            }

            AuthTraceSource.TraceEvent(TraceEventType.Error, 0,
                           SessionId + " - LoginAttempt: Auth failure due to: " + failureResason);
            AuthTraceSource.Flush();
            // A bare rethrow keeps the original stack trace for the calling action's catch.
            throw;
         }
      }

      /// <summary>
      /// Starts from defaults of false, false and 0, used when there is no credential update
      /// information. AuthType is the enum name, for example "Explicit" or "AGSSO".
      /// </summary>
      private ActionResult SuccessView(AuthenticationMode authenticationMode, CredentialUpdateInformation credentialUpdateInformation)
      {
         // Set up some information to be used by the web page responsible for redirecting web receiver
         // to the desired resource...
         ViewData["AuthType"] = Enum.GetName(typeof (AuthenticationMode), authenticationMode);
         ViewData["IsChangePasswordEnabled"] = false;
         ViewData["IsExpiryNotificationEnabled"] = false;
         ViewData["TimeRemaining"] = 0;

         if (credentialUpdateInformation != null)
         {
            ViewData["IsChangePasswordEnabled"] = credentialUpdateInformation.IsChangePasswordEnabled;
            ViewData["IsExpiryNotificationEnabled"] = credentialUpdateInformation.IsExpiryNotificationEnabled;
            ViewData["TimeRemaining"] = credentialUpdateInformation.TimeRemaining;
         }

         return View("AuthSuccess");
      }

      private ContentResult CreateExplicitFormResponse(LoginRet loginRet)
      {
         // Return the forms response to the client
         // We need to change the postback url to pick up the application path.
         // We have to do this because we don't know the application path when
         // we create our views - these views are in the same assembly for all IIS virtual directories
         // hence it's not possible to put an html relative path into the forms document.
         XmlDocument xmlDoc = loginRet.FormsResponse;

         // The response elements are in a namespace, so the XPath queries only match once the "ag"
         // prefix is bound here.
         var namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
         namespaceManager.AddNamespace("ag", "http://obrotro.com/authentication/response/1");

         XmlNode postBackNode = xmlDoc.SelectSingleNode("/ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:PostBack", namespaceManager);
         XmlNode cancelPostBackNode = xmlDoc.SelectSingleNode("/ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:CancelPostBack", namespaceManager);

         // The PostBack element is required and its absence is a parse failure. The CancelPostBack
         // element is optional.
         if (postBackNode == null || postBackNode.OwnerDocument == null)
         {
            throw new FormsParserException("postback url");
         }

         if (Request == null || Request.Url == null)
         {
            throw new NullReferenceException("Controller.Request.Url");
         }
         
         string actionPostback;         
         string actionCancelPostback = string.Empty;

         // Chooses which action the form posts back to. ChangePasswordForm also gets a cancel
         // target, and LoginForm, GenericForm, FailureMessage and the other states fall to
         // SendGenericForm.
         switch (loginRet.State)
         {
            case ExplicitState.ChangePasswordConfirm:
               actionPostback = Url.Action("ChangePasswordConfirm", "Authentication");
               break;

            case ExplicitState.ChangePasswordForm:
               actionPostback = Url.Action("ChangePassword", "Authentication");                
               actionCancelPostback = Url.Action("CancelChangePassword", "Authentication");
               break;

            case ExplicitState.CredentialMismatch:
               actionPostback = Url.Action("LoginAttempt", "Authentication");
               break;
               
            case ExplicitState.VerificationRequired:
               // A VerificationRequired form posts back to Login, which starts the flow again.
               actionPostback = Url.Action("Login", "Authentication");
               break;

            default:
               actionPostback = Url.Action("SendGenericForm", "Authentication");
               break;
         }

         // Turns the generated action URL into a path relative to this application, so the same
         // views work in every IIS virtual directory.
         ApplicationRelativeUrlResolver applicationRelativeUrlResolver = new ApplicationRelativeUrlResolver(Request.ApplicationPath);
         postBackNode.InnerText = applicationRelativeUrlResolver.ToRelativePath(actionPostback);

         // The cancel URL is only written when the document has the element and the state supplied
         // a cancel action.
         if (cancelPostBackNode != null
             && !string.IsNullOrEmpty(actionCancelPostback))
         {
            cancelPostBackNode.InnerText = applicationRelativeUrlResolver.ToRelativePath(actionCancelPostback);
         }

         // The document was changed in place, so its serialised XML already includes the rewritten
         // URLs. The content type is the one the service returned.
         return new ContentResult
                          {
                             Content = postBackNode.OwnerDocument.InnerXml,
                             ContentType = loginRet.FormsResponseType
                          };
      }

      /// <summary>
      /// Sets up the AG authenticator from the "GallaVik" protocol and lets it authenticate the
      /// current request. Success follows the same cookie, token and resource-check steps as
      /// explicit sign-in, and a challenge returns the authenticator's own result.
      /// </summary>
      private ActionResult DoAGSSOLogin()
      {
         try
         {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " DoAGSSOLogin: AG login attempt started.");

            // Without the AG client or its "GallaVik" protocol, AG sign-on cannot run. This
            // is logged and shown as a generic failure.
            if (AGAuthenticator == null)
            {
               Logger.LogAGBasicClientNotAvailable();
               return SetupAuthFailureView(null);
            }

            // This is the same protocol name that GetAuthenticationMode uses to choose AGSSO.
            RequestTokenChoice protocoll = ProtocolEnumerator.FindProtocol("GallaVik");
            if (protocoll == null)
            {
               Logger.LogAGBasicProtocolNotAvailable();
               return SetupAuthFailureView(null);
            }  

            WebReceiverConfigSection configuration = ConfigLoader.Configuration.GetConfiguration();

            TimeSpan tokenLifeTime = configuration.ServerSettings.Authentication.TokenLifeTime;
            AGAuthenticator.SetTokenRequestParameters(protocoll.Location, ProtocolEnumerator.TokenForServiceChallenge.Realm,
                                                      ProtocolEnumerator.TokenForServiceUrl, tokenLifeTime);
            AGAuthenticationResult agResult = AGAuthenticator.Authenticate(HttpContext.Request);
            switch (agResult.Result)
            {
               case AGAuthenticationResultState.Allow:
                  // The cookie is set before the primary token is stored, the same order as in
                  // GetResult.
                  IntialiseSession();
                  AuthManager.PrimaryToken = agResult.RequestTokenResponse;

                  ObneZoChallenge resourceChallenge;
                  GetResourcesServiceToken(out resourceChallenge);
                  if (resourceChallenge != null)
                  {
                     throw new InvalidPrimaryTokenException(resourceChallenge.Reason);
                  }

                  AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                             SessionId +
                                             " - LoginAttempt: got resource token, returning success");
                  AuthTraceSource.Flush();

                  return SuccessView(AuthenticationMode.AGSSO, AuthManager.CredentialUpdateInfo);

               // The authenticator supplies the result to send back, which lets it run its own
               // challenge exchange with the client.
               case AGAuthenticationResultState.Challenge:
                  return agResult.ChallengeActionResult;

               default:
                  AuthTraceSource.TraceEvent(TraceEventType.Error, 0,
                                             SessionId + " DoAGSSOLogin: AG client authentication returned unknown enum code: " +
                                             (int)agResult.Result);

                  // State is attached to Data and the exception is caught by the last catch below,
                  // which logs it as an AG login failure and shows "fatalerror".
                  Exception exception = new Exception("Unknown / unhandled AGAuthenticationResultState received!");
                  exception.Data["AGAuthenticationResultState"] = agResult.Result;
                  throw exception;
            }

         }
         catch (AGAuthenticatorException ex1)
         {
            Logger.LogAGBasicLoginFailure(ex1);
            return SetupAuthFailureView(ex1);
         }
         catch (InvalidPrimaryTokenException ex2)
         {
            Logger.LogInvalidPrimaryToken(ex2);
            return SetupAuthFailureView(ex2);
         }
         catch (Exception ex)
         {
            Logger.LogAGBasicLoginFailure(ex);
            return SetupAuthFailureView(ex);
         }
      }

      /// <summary>
      /// Only sets the auth cookie; the primary token is stored by the caller afterwards.
      /// </summary>
      private void IntialiseSession()
      {
         AuthCookie.Set(HttpContext);
      }

      /// <summary>
      /// The configured mode wins. None means choose automatically: AGSSO when the "GallaVik"
      /// protocol was enumerated, otherwise Explicit.
      /// </summary>
      private AuthenticationMode GetAuthenticationMode()
      {
         WebReceiverConfigSection configuration = ConfigLoader.Configuration.GetConfiguration();
         AuthenticationMode authenticationMode = configuration.ServerSettings.Authentication.AuthenticationMode;
         if (authenticationMode == AuthenticationMode.None)
         {
            authenticationMode = (ProtocolEnumerator.FindProtocol("GallaVik") != null)
                                    ? AuthenticationMode.AGSSO
                                    : AuthenticationMode.Explicit;
         }
         return authenticationMode;
      }

      // Class properties
      private string SessionId
      {
         // Used as a trace prefix, with a placeholder when the request has no session.
         get { return (HttpContext.Session == null) ? @"no session Id:" : HttpContext.Session.SessionID; }
      }

      /// <summary>
      /// Loads the available protocols for the challenge held in StoreProxyState and initialises
      /// the token manager. A cached non-empty list returns early, which also skips resetting
      /// AuthManager.AuthChallenge and TokenManager.
      /// </summary>
      private void GetProtocolInformationForChallenge()
      {
         try
         {
            string sessionId = SessionId;

            if (ProtocolEnumerator.ProtocolChoices != null 
               && ProtocolEnumerator.ProtocolChoices.Choices != null
               && ProtocolEnumerator.ProtocolChoices.Choices.Count > 0)
            {
               AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, sessionId + " - GetProtocolInformationForChallenge: Returning previously cached protocol choices.");
               return;
            }

            // This challenge is the starting point for protocol lookup. If it is missing, Login
            // cannot proceed and ends in the "fatalerror" view.
            ObneZoChallenge challenge = StoreProxyState.AuthChallenge;
            if (challenge == null)
            {
               AuthTraceSource.TraceEvent(TraceEventType.Warning, 0, sessionId + " - GetProtocolInformationForChallenge: There is no challenge!");
               throw new NullChallengeException();
            }

            AuthManager.AuthChallenge = challenge;

            // Headers from the client request are forwarded to the protocol service.
            IDictionary<string, string> headers = HeadersHelper.GetHeadersToForwardToDS(Request);

            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, sessionId + " - GetProtocolInformationForChallenge: Initialising ProtocolsServiceClient.");
            Authentication authenticationSettings = ConfigLoader.Configuration.GetServerSettings().Authentication;

            // The configured token lifetime is passed for both lifetime arguments.
            ProtocolEnumerator.Initialise(challenge, authenticationSettings.TokenLifeTime, authenticationSettings.TokenLifeTime, headers);

            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                                        sessionId + " - GetProtocolInformationForChallenge: Getting protocols list.");
            ProtocolEnumerator.GetProtocolListForService();

            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                                        sessionId + " - GetProtocolInformationForChallenge: Completed protocols list.");

            // An empty list only logs a warning and returns, so TokenManager stays uninitialised
            // for this request.
            if (ProtocolEnumerator.ProtocolChoices == null
               || ProtocolEnumerator.ProtocolChoices.Choices == null
               || ProtocolEnumerator.ProtocolChoices.Choices.Count == 0)
            {
               AuthTraceSource.TraceEvent(TraceEventType.Warning, 0, sessionId + " - GetProtocolInformationForChallenge: No protocols available!");
               return;
            }

            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       sessionId + " - GetProtocolInformationForChallenge: Available protocols:");
            foreach (RequestTokenChoice choice in ProtocolEnumerator.ProtocolChoices.Choices)
            {
               AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, sessionId + " - " + choice.Protocol);
            }

            // Uses the challenge's first location. DestroyToken in Logoff and in the
            // change-password path depends on this initialisation.
            TokenManager.Initialise(challenge.Locations[0]);
         }
         catch (NullChallengeException nce)
         {
            Logger.LogNullChallengeDuringProtocolEnumeration(nce);
            throw;
         }
         catch (Exception ex)
         {
            Logger.LogFailureToEnumerateAuthenticationProtocols(ex);
            throw;
         }
      }

      /// <summary>
      /// A non-null challenge returned through the out parameter means the token was refused.
      /// Exceptions are logged and rethrown to the caller's catch.
      /// </summary>
      private void GetResourcesServiceToken(out ObneZoChallenge authChallenge)
      {
         try
         {
            AuthManager.RequestToken(ResourcesServiceUrl, out authChallenge);
         }
         catch (Exception ex)
         {
            Logger.LogResourceTokenRequestFailure(ex);
            throw;
         }
      }

      /// <summary>
      /// Copies every posted field by name. A repeated key comes back as the comma-joined values,
      /// for example "a=1&amp;a=2" gives "1,2".
      /// </summary>
      private Dictionary<string, string> GetFormParams()
      {
         Dictionary<string, string> postParameters = new Dictionary<string, string>();

         foreach (string key in Request.Form)
         {
            postParameters[key] = Request.Form[key];
         }

         return postParameters;
      }

      /// <summary>
      /// The header is added only when the authenticator reports a protocol name.
      /// </summary>
      private void SetExplicitAuthProtocolHeader(IExplicitAuthenticator explicitAuthenticator)
      {
         if (!string.IsNullOrEmpty(explicitAuthenticator.ProtocolName))
         {
            // Set up the response header to tell the client what the explicit authentication protocol name is.
            Response.AppendHeader("X-Obrotro-ExplicitAuthProtocol", explicitAuthenticator.ProtocolName);
         }
      }

      /// <summary>
      /// Only a session-expiry exception shows as "sessiontimeout"; a null or any other exception
      /// shows as "fatalerror".
      /// </summary>
      private ActionResult SetupAuthFailureView(Exception ex)
      {
         string message = ((ex != null) && (ex is DSSessionExpiryException)) ? "sessiontimeout" : null;

         return SetupAuthFailureMessageView(message);
      }

      /// <summary>
      /// A null or empty message becomes "fatalerror", so the AuthFailure view always receives a
      /// message key.
      /// </summary>
      private ActionResult SetupAuthFailureMessageView(string message)
      {
         ViewData["Result"] = "Fail";
         ViewData["Message"] = (string.IsNullOrEmpty(message)) ? "fatalerror" : message;
         return View("AuthFailure");
      }

      #endregion Methods
   }
}
