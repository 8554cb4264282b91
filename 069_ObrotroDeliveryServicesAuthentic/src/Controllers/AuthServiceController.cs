/*
 * Serves token requests, refreshes and destroys through one POST action. TokenServices dispatches
 * on RequestContentType to three private handlers; each handler reads its message from the request
 * body, calls the token services manager and maps the outcome to an XML result or an HTTP status.
 * The constructor resolves the manager and assigns the manager's token service to TokenService,
 * which is later used to build expiry challenges. The request and refresh handlers first require
 * the authentication token to be strictly unexpired and throw ExpiredException otherwise.
 * TokenServices turns that exception into a challenge and any other escaped exception into 500;
 * malformed bodies come back from the readers as null and become 400.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.Helpers;
    using Obrotro.DeliveryServices.Authentication.Services.Properties;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route.Configuration;

    /// <summary>
    /// This MVC controller is responsible for the handling requests to the token issuing service
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [TempDataProviderFactoryServiceName(TempDataProviderFactoryServiceName)]
    [SessionStateNotRequired]
    public class AuthServiceController : BaseMvcController, IRequestContentTypeHolder
    {
        #region Protected/Private fields

        /// <summary>
        /// Const name of the is used to register and resolve the temp data provider to be used in this controller
        /// </summary>
        public const string TempDataProviderFactoryServiceName = "dummyTempDataProviderFactory";

        private readonly Tracer Tracer;

        /// <summary>
        /// This field is resolved once per controller instance and is never null afterwards,
        /// because the constructor throws when it cannot be resolved.
        /// </summary>
        private readonly ITokenServicesManager TokenServicesManager;

        #endregion Protected/Private fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthServiceController"/> class.
        /// </summary>
        public AuthServiceController()
        {
            Tracer = Framework.Diagnostics.AuthTracer.Tracer;

            TokenServicesManager = ServiceLocation.GetInstanceOrDefault<ITokenServicesManager>();

            // Without a manager the controller cannot be constructed at all; a
            // ConfigurationErrorsException propagates out of the constructor.
            if (TokenServicesManager == null)
            {
                Framework.Diagnostics.AuthTracer.Tracer.WriteError("Unable to locate Token Services manager");

                throw new ConfigurationErrorsException(Resources.NoTokenServicesManager);
            }

            // Inject the Token Service into this controller for Obrotro Auth Consumer
            TokenService = TokenServicesManager.TokenService;
        }

        #endregion Constructors

        #region IRequestContentTypeHolder implementation

        /// <summary>
        /// Indicates the request message content type
        /// </summary>
        public string RequestContentType { get; set; }

        #endregion IRequestContentTypeHolder implementation

        #region Action Methods

        /// <summary>
        /// Token Services entry method - used with route mapping that has specific values for constraints
        /// </summary>
        /// <returns>
        /// ActionResult - one of:
        /// XmlResult: Returning either a successful issuer response
        /// HttpStatusCodeResult: Returning an http error status code result
        /// </returns>
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml", "application/vnd.obrotro.refreshtoken+xml", "application/vnd.obrotro.destroytoken+xml" }, Order = 2)]
        [ClaimsAuthRequired(new string[] { }, Order = 1)]
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.destroytokenresponse+xml" }, Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        public ActionResult TokenServices()
        {
            Tracer.WriteVerbose("[AuthServiceController.TokenServices]");

            // result is assigned on every switch branch and in both catch clauses, so the single
            // return at the end covers all paths.
            ActionResult result;

            try
            {
                // RequestContentType is matched exactly against the three media types accepted by
                // the attribute above; a null value or any other string falls to default and
                // yields 400 with no reason text.
                switch (RequestContentType)
                {
                    case "application/vnd.obrotro.requesttoken+xml":
                        Tracer.WriteVerbose("[AuthServiceController.TokenServices] Processing RequestToken message.");
                        result = GetRequestTokenActionResult();
                        break;

                    case "application/vnd.obrotro.refreshtoken+xml":
                        Tracer.WriteVerbose("[AuthServiceController.TokenServices] Processing RefreshToken message.");
                        result = GetRefreshTokenActionResult();
                        break;

                    case "application/vnd.obrotro.destroytoken+xml":
                        Tracer.WriteVerbose("[AuthServiceController.TokenServices] Processing DestroyToken message.");
                        result = GetDestroyTokenActionResult();
                        break;

                    default:
                        Tracer.WriteWarning("[AuthServiceController.TokenServices] Processing Unknown message: {0}", RequestContentType);
                        Tracer.WriteWarning("[AuthServiceController.TokenServices] Return BadRequest HTTP 400");
                        result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                        break;
                }
            }
            catch (ExpiredException)
            {
                // An ExpiredException can come from the strict expiry checks in the request and
                // refresh handlers or from the manager calls they make. The required token
                // template and the service root hint are read from route data tokens under
                // ClaimsAuthRequiredAttribute's default keys. They are then passed, with the
                // reason "expired", into a challenge built on TokenService.
                var requiredTokenTemplateKey = RouteData.DataTokens.GetRouteDataObject<string>(ClaimsAuthRequiredAttribute.DefaultRequiredTokenTemplateKey);
                var serviceRootHint = RouteData.DataTokens.GetRouteDataObject<string>(ClaimsAuthRequiredAttribute.DefaultServiceRootHintKey);

                result = new IssueChallengeActionResult(TokenService, requiredTokenTemplateKey, "expired", serviceRootHint);
            }
            catch (Exception)
            {
                // Any other escaped exception becomes a bare 500. The request and refresh handlers
                // log most failures before rethrowing, so nothing is logged here.
                result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            return result;
        }

        #endregion Action Methods

        #region Private Method Utilities

        /// <summary>
        /// Gets the request token from the body - may return null if the message is poorly formed
        /// </summary>
        /// <returns>
        /// The RequestToken instance - null if the message is poorly formed
        /// </returns>
        private RequestToken GetRequestTokenFromBody()
        {
            // Any exception from reading the stream or deserializing the message is caught and
            // turned into null, which the caller maps to 400.
            try
            {
                // Reads the request
                var requestToken = RequestToken.Read(Request.InputStream);

                if (requestToken != null)
                {
                    // RequestedLifetime is optional, so a null or empty value skips this check.
                    // When present, it must parse as a TimeSpan and be strictly positive. For
                    // example, "01:00:00" passes, while "00:00:00", "-00:05:00" and "abc" all
                    // produce null.
                    if (!string.IsNullOrEmpty(requestToken.RequestedLifetime))
                    {
                        TimeSpan requestedLifeTime;
                        if (!TimeSpan.TryParse(requestToken.RequestedLifetime, out requestedLifeTime) || requestedLifeTime <= TimeSpan.Zero)
                        {
                            Tracer.WriteError("[AuthServiceController.GetRequestTokenFromBody] Negative requested life: {0} return BadRequest (HTTP 400)", requestToken.RequestedLifetime);
                            return null;
                        }
                    }
                }

                // A null returned by RequestToken.Read is passed through unchanged and also ends
                // as 400.
                return requestToken;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[AuthServiceController.GetRequestTokenFromBody] Error deserializing RequestToken message: {0} return BadRequest (HTTP 400)", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the refresh token from the body - may return null if the message is poorly formed
        /// </summary>
        /// <returns>
        /// The RefreshToken instance - null if the message is poorly formed
        /// </returns>
        private RefreshToken GetRefreshTokenFromBody()
        {
            // Unlike the request token, no field of the refresh message is checked here; only a
            // deserialization failure produces null.
            try
            {
                // Reads the request
                return RefreshToken.Read(Request.InputStream);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[AuthServiceController.GetRefreshTokenFromBody] Error deserializing RefreshToken message: {0} return BadRequest (HTTP 400)", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the destroy token from the body - may return null if the message is poorly formed
        /// </summary>
        /// <returns>
        /// The DestroyToken instance - null if the message is poorly formed
        /// </returns>
        private DestroyToken GetDestroyTokenFromBody()
        {
            try
            {
                // Reads the request
                return DestroyToken.Read(Request.InputStream);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[AuthServiceController.GetDestroyTokenFromBody] Error deserializing DestroyToken message: {0} return BadRequest (HTTP 400)", ex);
                return null;
            }
        }

        /// <summary>
        /// Tests that the now is within the authctoken validity range, to a millisecond accuracy
        /// </summary>
        /// <returns>Returns true when the moment is strictly within the validity period.</returns>
        private bool StrictExpiryTest()
        {
            // The current time from SystemTime, converted to UTC, must be earlier than Expiry.
            // Equality counts as expired: a token expiring at 12:00:00.000 fails when now is
            // exactly 12:00:00.000.
            return Obrotro.DeliveryServices.CoreUtilities.SystemTime.Now.ToUniversalTime() < AuthenticationToken.Expiry;
        }

        /// <summary>
        /// Gets the request token action result.
        /// </summary>
        /// <returns>The action result.</returns>
        private ActionResult GetRequestTokenActionResult()
        {
            // The expiry check runs before the body is read, so an expired token gets the
            // challenge even when the body is malformed.
            if (!StrictExpiryTest())
            {
                Tracer.WriteInformation("[Request Security Token] The authentication token is not strictly within its validity period, treating as expired");
                throw new ExpiredException();
            }

            var requestToken = GetRequestTokenFromBody();

            // Reaching this point means the expiry check has passed; a malformed body or a
            // rejected lifetime now yields a plain 400.
            if (requestToken == null)
            {
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            try
            {
                //get the response
                var response = TokenServicesManager.RequestToken(requestToken, AuthenticationToken);

                // A null response and a response whose IsValid is false both give 400 with no
                // reason text.
                if (response != null && response.IsValid)
                {
                    return new XmlResult
                    {
                        Data = response,
                        ContentType = "application/vnd.obrotro.requesttokenresponse+xml",
                        StatusCode = HttpStatusCode.OK
                    };
                }

                Tracer.WriteWarning("[AuthServiceController.GetRequestTokenActionResult] No RequestTokenResponse generated, return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            catch (ArgumentOutOfRangeException exc)
            {
                Tracer.WriteWarning("[AuthServiceController.GetRequestTokenActionResult] The RequestToken had a value out of range, return BadRequest (HTTP 400) : {0}", exc);
                return new HttpStatusActionResult(HttpStatusCode.BadRequest, "argument-out-of-range");
            }
            catch (RelyingPartyNotFoundException exc)
            {
                // A missing relying party is also reported through AuthCoreLogger, and the reply
                // is 403 with a reason text.
                AuthCoreLogger.RelyingPartyNotFound(exc);
                Tracer.WriteError("[AuthServiceController.GetRequestTokenActionResult] Relying Party not found: return Forbidden (HTTP 403)");
                return new HttpStatusActionResult(HttpStatusCode.Forbidden, "requested-relying-party-not-found");
            }
            catch (Exception exc)
            {
                // Other failures, including an ExpiredException raised by the manager, are logged
                // and rethrown. TokenServices still turns an ExpiredException into a challenge,
                // because the rethrow keeps the exception type.
                AuthCoreLogger.TokenForServiceFailed(exc);
                throw;
            }
        }

        /// <summary>
        /// Gets the refresh token action result.
        /// </summary>
        /// <returns>The action result.</returns>
        private ActionResult GetRefreshTokenActionResult()
        {
            // This is the same strict expiry gate as on the request path; the refresh call below
            // receives only the refresh message, not the authentication token.
            if (!StrictExpiryTest())
            {
                Tracer.WriteInformation("[Refresh Token] The incoming token is not strictly within its validity period, treating as expired");
                throw new ExpiredException();
            }

            var refreshToken = GetRefreshTokenFromBody();

            if (refreshToken == null)
            {
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            try
            {
                //get the response
                var response = TokenServicesManager.RefreshToken(refreshToken);

                if (response != null && response.IsValid)
                {
                    // A successful refresh is answered with the same requesttokenresponse media
                    // type as a token request.
                    return new XmlResult
                    {
                        Data = response,
                        ContentType = "application/vnd.obrotro.requesttokenresponse+xml",
                        StatusCode = HttpStatusCode.OK
                    };
                }

                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] No RequestTokenResponse generated, return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            catch (ArgumentOutOfRangeException exc)
            {
                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] The RefreshToken had a value out of range, return BadRequest (HTTP 400) : {0}", exc);
                return new HttpStatusActionResult(HttpStatusCode.BadRequest, "argument-out-of-range");
            }
            catch (NotForServiceException exc)
            {
                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] It is forbidden to refresh a token for a different service, return Forbidden (403) : {0}", exc);
                return new HttpStatusActionResult(HttpStatusCode.Forbidden, "not-for-this-service");
            }
            catch (RelyingPartyNotFoundException exc)
            {
                // NotForServiceException and RelyingPartyNotFoundException both give 403; only
                // their reason texts differ.
                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] It is forbidden to refresh a token for a service that doesn't trust itself, return Forbidden (403) : {0}", exc);
                return new HttpStatusActionResult(HttpStatusCode.Forbidden, "service-does-not-trust-itself");
            }
            catch (ExpiredException)
            {
                // We don't need to log a message for this exception - it's to help explain relationship between HTTP codes and Guidance defined values
                throw;
            }
            catch (Exception exc)
            {
                // The ExpiredException clause above must stay before this one. Otherwise an expiry
                // raised by the manager would be logged as a refresh failure before it reaches
                // TokenServices.
                AuthCoreLogger.TokenRefreshFailed(exc);
                throw;
            }
        }

        /// <summary>
        /// Gets the destroy token action result.
        /// </summary>
        /// <returns>The action result.</returns>
        private ActionResult GetDestroyTokenActionResult()
        {
            // Destroy runs no expiry check and catches every exception itself, so it never throws
            // into the catch clauses of TokenServices.
            var destroyToken = GetDestroyTokenFromBody();

            if (destroyToken == null)
            {
                Tracer.WriteError("[AuthServiceController.GetDestroyTokenActionResult] DestroyToken message was badly formed, return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            try
            {
                var response = TokenServicesManager.DestroyToken(destroyToken);

                // The manager's response is not checked for null or validity; whatever
                // DestroyToken returns is sent with 200.
                return new XmlResult
                {
                    Data = response,
                    ContentType = "application/vnd.obrotro.destroytokenresponse+xml",
                    StatusCode = HttpStatusCode.OK
                };
            }
            catch (ArgumentOutOfRangeException)
            {
                // Unlike the other handlers, the out-of-range and not-for-service cases here give
                // bare status codes with no reason text.
                Tracer.WriteWarning("[AuthServiceController.GetDestroyTokenActionResult] The DestroyToken message was invalid, return BadRequest (400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            catch (NotForServiceException)
            {
                Tracer.WriteWarning("[AuthServiceController.GetDestroyTokenActionResult] The DestroyToken message was issued by a different service, return Forbidden (403)");
                return new HttpStatusActionResult(HttpStatusCode.Forbidden);
            }
            catch (Exception ex)
            {
                // Every other failure is logged and answered with 500 directly, including an
                // ExpiredException, which therefore never becomes a challenge on this path.
                AuthCoreLogger.TokenDestroyFailed(ex);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        #endregion Private Method Utilities
    }
}
