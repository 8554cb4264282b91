/*
 * Guards an ASP.NET MVC action with ObneZo token authentication. Before the action runs,
 * OnActionExecuting reads the ObneZo token from the Authorization header and deserializes it with
 * a token service taken from the controller or found through route data tokens. It then checks the
 * token's validity and required claim types, and either stores the token, principal and service on
 * the controller or sets an IssueChallengeActionResult that carries a reason code. After the
 * action, OnActionExecuted turns selected authentication exceptions thrown by the action into the
 * same kind of challenge. Route data key names can be overridden through properties and fall back
 * to defaults, while a missing context or a configuration error yields
 * NotPossibleToAuthenticateActionResult instead of a challenge.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
using Obrotro.DeliveryServices.Security.ObneZo.Properties;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.Security.ObneZo
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ClaimsAuthRequiredAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Reason codes handed to IssueChallengeActionResult; each failure path in
        /// OnActionExecuting or OnActionExecuted picks exactly one of them.
        /// </summary>
        public const string InvalidTokenReason = "invalidtoken";
        public const string ExpiredReason = "expired";
        public const string NotForThisServiceReason = "notforthisservice";
        public const string NotTrustedReason = "nottrusted";
        public const string TokenSignatureNotVerifiedReason = "tokenSignatureNotVerified";
        public const string NoTokenReason = "notoken";
        public const string PasswordClaimNotFoundReason = "passwordClaimNotFound";
        public const string BadAccountReason = "badaccount";
        public const string BadPasswordReason = "badpassword";
        public const string InvalidAudienceReason = "invalidAudience";
        public const string WrongClaims = "wrongclaims";
        public const string GatewayClaimsInconsistentReason = "gatewayclaimsinconsistent";
        /// <summary>
        /// Raw values set through the properties below, where null or empty means the matching
        /// default key is used. Equals and GetHashCode read these raw fields, so a null field and
        /// one set explicitly to the default name compare unequal.
        /// </summary>
        private string tokenManagerKey;
        private string tokenServiceIdKey;
        private string serviceRootHintKey;
        private string reqTokenTemplateKey;
        /// <summary>
        /// Deduplicated in the constructor and never null afterwards; its order is the order of
        /// first appearance, which Equals takes into account.
        /// </summary>
        private readonly IList<string> claimTypes;
        public static readonly string AuthenticateHeaderName = "WWW-Authenticate";
        public static readonly string AuthorizationHeaderName = "Authorization";
        public static readonly string ObneZoSchemeName = "ObneZo";
        /// <summary>
        /// Cached length that GetTokenString uses to skip the scheme name once it stands at the
        /// front, e.g. "ObneZo abc" minus 6 characters is " abc", trimmed to "abc".
        /// </summary>
        private static readonly int ObneZoSchemeNameLength = ObneZoSchemeName.Length;
        /// <summary>
        /// Default route data key names used when the matching property is unset. The token manager
        /// key appears only in error messages, because the token manager itself comes from the
        /// consumer.
        /// </summary>
        public static readonly string DefaultTokenManagerKey = "TokenManager";
        public static readonly string DefaultTokenServiceIdKey = "TokenServiceId";
        public static readonly string DefaultServiceRootHintKey = "ServiceRootHint";
        public static readonly string DefaultRequiredTokenTemplateKey = "ReqTokenTemplate";

        /// <summary>
        /// An explicit null argument becomes an empty list. Distinct keeps first occurrences in
        /// order, so ("a","b","a") becomes [a, b]. With no claim types, the claim check passes for
        /// any valid token.
        /// </summary>
        public ClaimsAuthRequiredAttribute(params string[] requiredClaimTypes)
        {
            claimTypes = (requiredClaimTypes ?? new string[0]).Distinct().ToList();
        }

        /// <summary>
        /// Null or empty falls back to the default, so assigning an empty string restores the
        /// default name; the three key properties below follow the same rule.
        /// </summary>
        public string TokenManagerKey
        {
            get
            {
                if (string.IsNullOrEmpty(tokenManagerKey))
                {
                    return DefaultTokenManagerKey;
                }
                return tokenManagerKey;
            }
            set { tokenManagerKey = value; }
        }

        public string TokenServiceIdKey
        {
            get
            {
                if (string.IsNullOrEmpty(tokenServiceIdKey))
                {
                    return DefaultTokenServiceIdKey;
                }
                return tokenServiceIdKey;
            }
            set { tokenServiceIdKey = value; }
        }

        public string ServiceRootHintKey
        {
            get
            {
                if (string.IsNullOrEmpty(serviceRootHintKey))
                {
                    return DefaultServiceRootHintKey;
                }
                return serviceRootHintKey;
            }
            set { serviceRootHintKey = value; }
        }

        public string ReqTokenTemplateKey
        {
            get
            {
                if (string.IsNullOrEmpty(reqTokenTemplateKey))
                {
                    return DefaultRequiredTokenTemplateKey;
                }
                return reqTokenTemplateKey;
            }
            set { reqTokenTemplateKey = value; }
        }

        /// <summary>
        /// Chooses AND (every listed claim type must be present) over OR (at least one must be). It
        /// only matters with two or more claim types, because zero or one always use AND.
        /// </summary>
        public bool RequireAllClaimTypes { get; set; }

        /// <summary>
        /// Leaving filterContext.Result unset lets the action run, and every failure path sets a
        /// Result that MVC returns in place of the action. A null filterContext or a controller
        /// that is not an IObneZoConsumer throws out of this method, because those checks run
        /// before the try block.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            Tracer tracer = ObneZoTracer.Tracer;
            // Rejects missing HTTP context parts, a null controller, and missing route data when
            // the consumer holds no token service, before anything below reads them.
            if (!IsPossibleToAuthenticate(filterContext))
            {
                ObneZoTracer.Tracer.WriteError("[ClaimsAuthRequiredAttribute] Not possible to authenticate. Filter context invalid, or no token manager");
                filterContext.Result = new NotPossibleToAuthenticateActionResult();
                return;
            }

            IObneZoConsumer authConsumer = GetAuthConsumer(filterContext);
            try
            {
                // A token service already on the consumer is reused, such as one stored by an
                // earlier successful pass below. Otherwise the service id is read from route data
                // and looked up in the consumer's token manager, and lookup failures throw
                // ConfigurationErrorsException, which the outer catch handles.
                ITokenService tokenService = authConsumer.TokenService ?? this.GetTokenService(authConsumer.TokenManager,
                                                                                              filterContext.RouteData.
                                                                                                  DataTokens);
                string authorizationHeader =
                    filterContext.HttpContext.Request.Headers[AuthorizationHeaderName];

                // Contains rather than StartsWith accepts a header where the scheme follows
                // another one, e.g. "Basic x, ObneZo abc". The match is ordinal and
                // case-sensitive, so "obnezo abc" is handled as no token.
                if (string.IsNullOrEmpty(authorizationHeader) || !authorizationHeader.Contains(ObneZoSchemeName))
                {
                    // Only a non-empty header with a different scheme is traced; an absent header
                    // goes straight to the challenge.
                    if (tracer.TraceInfo && !string.IsNullOrEmpty(authorizationHeader))
                    {
                        tracer.WriteInformation(string.Format("Non {0} authorization header found\r\n\t{1}",
                                                              ObneZoSchemeName, authorizationHeader));
                    }

                    // The challenge combines the token service, the required token template from
                    // route data and the absolute service root URL built by GetServiceRootHint.
                    filterContext.Result = new IssueChallengeActionResult(tokenService,
                                                                          GetRequiredTokenTemplate(
                                                                              filterContext.RouteData.DataTokens),
                                                                          NoTokenReason, GetServiceRootHint(filterContext.RouteData, filterContext.HttpContext));
                    return;
                }

                // Set on every failing branch below and then used by the single challenge that
                // follows the inner try.
                String reason;
                try
                {
                    // Null means the header held the scheme but no token text; Deserialize itself
                    // may throw the token exceptions caught below.
                    IToken token = DecodeAuthorizeHeader(authorizationHeader, tokenService);

                    // A null token and an invalid token both fall to the else branch with
                    // InvalidTokenReason.
                    if (token != null && token.IsValid())
                    {
                        if (this.CheckRequiredClaimTypes(token))
                        {
                            // These assignments are the only output of a successful pass. The
                            // action reads the identity from the consumer, and the stored
                            // TokenService lets a later pass on the same consumer skip the route
                            // data lookup.
                            authConsumer.AuthenticationToken = token;
                            authConsumer.ClaimsPrincipal = token.Principal;
                            authConsumer.TokenService = tokenService;
                            return;
                        }
                        else
                        {
                            // A valid token that lacks the required claim types gets WrongClaims
                            // rather than InvalidTokenReason.
                            filterContext.Result = new IssueChallengeActionResult(tokenService,
                                                                          GetRequiredTokenTemplate(
                                                                              filterContext.RouteData.DataTokens),
                                                                          WrongClaims, GetServiceRootHint(filterContext.RouteData, filterContext.HttpContext));
                            return;
                        }
                    }
                    else
                    {
                        reason = InvalidTokenReason;
                        tracer.WriteWarning(token == null
                                                ? "[ClaimsAuthRequiredAttribute] Could not decode authorization header."
                                                : "[ClaimsAuthRequiredAttribute] Token.IsValid returned false.");
                    }
                }
                catch (ExpiredException)
                {
                    tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token expired.");
                    reason = ExpiredReason;
                }
                catch (NotForServiceException)
                {
                    tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token not for this service.");
                    reason = NotForThisServiceReason;
                }
                catch (IssuerNotTrustedException)
                {
                    tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token is not trusted.");
                    reason = NotTrustedReason;
                }
                catch (ConfigurationErrorsException ex)
                {
                    tracer.WriteError(string.Format("[ClaimsAuthRequiredAttribute] Configuration error: {0}", ex));
                    // Rethrown rather than mapped to a reason, so the outer catch turns a
                    // configuration error into NotPossibleToAuthenticateActionResult instead of a
                    // challenge.
                    throw;
                }
                catch (SignatureNotVerifiedException ex)
                {
                    tracer.WriteError(string.Format("[ClaimsAuthRequiredAttribute] Signature not verifed: {0}", ex));
                    reason = TokenSignatureNotVerifiedReason;
                }
                catch (InvalidAudienceException ex)
                {
                    tracer.WriteError(string.Format("[ClaimsAuthRequiredAttribute] Invalid Audience: {0}", ex));
                    reason = InvalidAudienceReason;
                }
                catch (Exception ex)
                {
                    // Any other decoding exception is treated as an invalid token.
                    tracer.WriteError(string.Format("[ClaimsAuthRequiredAttribute] Exception: {0}", ex));
                    reason = InvalidTokenReason;
                }

                // Reached by every path in the inner try that neither succeeded nor already
                // returned a WrongClaims challenge.
                filterContext.Result = new IssueChallengeActionResult(tokenService,
                                                                      GetRequiredTokenTemplate(
                                                                          filterContext.RouteData.DataTokens), reason, GetServiceRootHint(filterContext.RouteData, filterContext.HttpContext));
            }
            catch (Exception ex)
            {
                // Also catches failures from GetTokenService, GetRequiredTokenTemplate and
                // GetServiceRootHint, such as ArgumentNullException when DataTokens is null.
                ObneZoTracer.Tracer.WriteError("[ClaimsAuthRequiredAttribute] Not possible to authenticate: Exception\n {0}", new[] {ex.ToString()});
                filterContext.Result = new NotPossibleToAuthenticateActionResult(ex);
            }
        }

        /// <summary>
        /// Runs after the action and maps authentication exceptions thrown inside it to challenges.
        /// Exceptions already handled elsewhere, or of any type not listed, are left for MVC to
        /// handle.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (filterContext.ExceptionHandled || filterContext.Exception == null)
            {
                return;
            }

            Exception ex = filterContext.Exception;
            // Each match sets a challenge Result and marks the exception handled, so MVC renders
            // the challenge instead of propagating the exception. An invalid password claim shares
            // InvalidTokenReason with InvalidTokenException, and because the checks use "is", the
            // first matching check wins.
            if (ex is PasswordClaimInvalidException)
            {
                filterContext.Result = this.CreateIssueChallengeResult(filterContext, InvalidTokenReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is PasswordNotFoundException)
            {
                filterContext.Result = this.CreateIssueChallengeResult(filterContext, PasswordClaimNotFoundReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is BadAccountException)
            {
                filterContext.Result = this.CreateIssueChallengeResult(filterContext, BadAccountReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is BadPasswordException)
            {
                filterContext.Result = this.CreateIssueChallengeResult(filterContext, BadPasswordReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is InvalidTokenException)
            {
                filterContext.Result = this.CreateIssueChallengeResult(filterContext, InvalidTokenReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is GatewayClaimsInconsistentException)
            {
                filterContext.Result = this.CreateIssueChallengeResult(filterContext, GatewayClaimsInconsistentReason);
                filterContext.ExceptionHandled = true;
                return;
            }
        }

        /// <summary>
        /// Returns true when the token passes. Example: with types {a,b}, OR mode and only b
        /// present, the result is true. With RequireAllClaimTypes set, a is missing and the
        /// result is false.
        /// </summary>
        private bool CheckRequiredClaimTypes(IToken token)
        {
            // Zero or one claim type forces the AND branch, so an empty list returns true and a
            // single type must be present.
            bool useAndOperator = this.RequireAllClaimTypes || (this.claimTypes.Count <= 1);
            // AND starts true and can only fall to false, while OR starts false and can only rise
            // to true; either way the loop exits at the first decisive claim type.
            bool passed = useAndOperator;
            foreach (string claimType in this.claimTypes)
            {
                // FindClaims returning null or an empty list both count as the claim type being
                // missing.
                List<Claim> claims = Claim.FindClaims(token.Principal.Claims, claimType);
                if ((claims == null) || (claims.Count == 0))
                {
                    if (useAndOperator)
                    {
                        ObneZoTracer.Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] One of the required Claim types was not found.");
                        passed = false;
                        break;
                    }
                }
                else if (!useAndOperator)
                {
                    passed = true;
                    break;
                }
            }

            if (!passed)
            {
                // In AND mode the missing type was already traced inside the loop, so only OR mode
                // traces here.
                if (!useAndOperator)
                {
                    ObneZoTracer.Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] None of the required Claim types were found.");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null controller yields null. A controller that does not implement IObneZoConsumer
        /// makes the cast throw InvalidCastException after the error is traced.
        /// </summary>
        private static IObneZoConsumer GetAuthConsumer(ControllerContext filterContext)
        {
            Tracer tracer = ObneZoTracer.Tracer;
            if (filterContext.Controller == null)
            {
                tracer.WriteError("[ClaimsAuthRequiredAttribute] Controller was <null>");
            }
            else if (!(filterContext.Controller is IObneZoConsumer))
            {
                tracer.WriteError("[ClaimsAuthRequiredAttribute] The specified Controller: {0} does not implement IObneZoConsumer", filterContext.Controller.GetType().FullName);
            }
            return (IObneZoConsumer)filterContext.Controller;
        }

        private static bool IsPossibleToAuthenticate(ActionExecutingContext filterContext)
        {
            Tracer tracer = ObneZoTracer.Tracer;
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            // Each missing piece is traced separately, and only when error tracing is enabled.
            if ((filterContext.HttpContext == null) || (filterContext.HttpContext.Request == null) || (filterContext.HttpContext.Request.Headers == null) || (filterContext.HttpContext.Application == null))
            {
                if (tracer.TraceError)
                {
                    if (filterContext.HttpContext == null)
                    {
                        tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext was <null>");
                    }
                    else
                    {
                        if (filterContext.HttpContext.Request == null)
                        {
                            tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext.Request was <null>");
                        }
                        else if (filterContext.HttpContext.Request.Headers == null)
                        {
                            tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext.Request.Headers was <null>");
                        }

                        if (filterContext.HttpContext.Application == null)
                        {
                            tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext.Applications was <null>");
                        }
                    }
                }

                return false;
            }

            // A controller that is not an IObneZoConsumer throws from this call rather than
            // returning false.
            IObneZoConsumer authConsumer = GetAuthConsumer(filterContext);
            if (authConsumer == null)
            {
                ObneZoTracer.Tracer.WriteError("[ClaimsAuthRequiredAttribute] Not possible to authenticate. Filter context invalid, or no token manager");
                return false;
            }

            // Route data is required only when the service must still be resolved from the token
            // manager; a consumer that already holds a service skips this check.
            if (authConsumer.TokenService == null)
            {
                if ((filterContext.RouteData == null) || (filterContext.RouteData.DataTokens == null))
                {
                    if (tracer.TraceError)
                    {
                        if (filterContext.RouteData == null)
                        {
                            tracer.WriteError("[ClaimsAuthRequiredAttribute] RouteData was <null>");
                        }
                        else if (filterContext.RouteData.DataTokens == null)
                        {
                            tracer.WriteError("[ClaimsAuthRequiredAttribute] RouteData.DataTokens was <null>");
                        }
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike OnActionExecuting, this always resolves the token service through the consumer's
        /// token manager and route data, ignoring any service stored on the consumer. Any failure
        /// yields NotPossibleToAuthenticateActionResult instead of throwing out of
        /// OnActionExecuted.
        /// </summary>
        private ActionResult CreateIssueChallengeResult(ControllerContext context, string reason)
        {
            try
            {
                IObneZoConsumer authConsumer = GetAuthConsumer(context);
                RouteValueDictionary dataTokens = context.RouteData.DataTokens;
                return new IssueChallengeActionResult(this.GetTokenService(authConsumer.TokenManager, dataTokens),
                                                      this.GetRequiredTokenTemplate(dataTokens), reason, GetServiceRootHint(context.RouteData, context.HttpContext));
            }
            catch (Exception ex)
            {
                ObneZoTracer.Tracer.WriteError("Not possible to authenticate: Exception\n {0}", ex);
                return new NotPossibleToAuthenticateActionResult(ex);
            }
        }

        /// <summary>
        /// Reads the route data token named by ReqTokenTemplateKey; a null dictionary throws, which
        /// callers turn into NotPossibleToAuthenticateActionResult.
        /// </summary>
        private string GetRequiredTokenTemplate(RouteValueDictionary dataTokens)
        {
            if (dataTokens == null)
            {
                throw new ArgumentNullException("dataTokens");
            }
            return dataTokens.GetRouteDataObject<string>(this.ReqTokenTemplateKey);
        }

        /// <summary>
        /// Builds the absolute service root URL sent with challenges. The path comes from the
        /// configured hint, otherwise from the current route's virtual path, otherwise from the
        /// application path, and scheme, host and non-default port come from
        /// RoutingHelper.GetHostBaseUrl, whose own path is dropped.
        /// </summary>
        public string GetServiceRootHint(RouteData routeData, HttpContextBase httpContext)
        {
            if (routeData == null)
            {
                throw new ArgumentNullException("routeData");
            }
            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            string serviceRootHint;
            var serviceRootHintValue = routeData.DataTokens.GetRouteDataObject<string>(this.ServiceRootHintKey);
            if (string.IsNullOrEmpty(serviceRootHintValue))
            {
                // With no hint configured, the URL generated for the current route values is used,
                // and when no route produces one, the application path.
                var virtualPath = System.Web.Routing.RouteTable.Routes.GetVirtualPath(
                        new RequestContext(httpContext, routeData),
                        routeData.Values);
                serviceRootHint = virtualPath != null
                                      ? virtualPath.VirtualPath
                                      : httpContext.Request.ApplicationPath;
            }
            else
            {
                // Example: ApplicationPath "/shop" with hint "svc" gives "/shop/svc";
                // ApplicationPath "/" with hint "svc" gives "/svc", because a root application
                // path is replaced by an empty string.
                if (!serviceRootHintValue.StartsWith("/"))
                {
                    serviceRootHintValue = string.Format("/{0}", serviceRootHintValue);
                }

                string rootHintWithoutLastSlash = httpContext.Request.ApplicationPath == "/" ? string.Empty : httpContext.Request.ApplicationPath;

                serviceRootHint = rootHintWithoutLastSlash + serviceRootHintValue;
            }

            Uri baseUrl;
            // An unparsable or relative host base URL makes the method return null rather than
            // throw.
            if (!Uri.TryCreate(RoutingHelper.GetHostBaseUrl(), UriKind.Absolute, out baseUrl))
            {
                return null;
            }
            return new Uri(string.Format("{0}{1}{2}{3}{4}",
                                            baseUrl.Scheme,
                                            Uri.SchemeDelimiter,
                                            baseUrl.Host,
                                            baseUrl.IsDefaultPort ? string.Empty : string.Format(":{0}", baseUrl.Port),
                                            serviceRootHint)).ToString();
        }

        /// <summary>
        /// Three configuration checks run in order: the token manager is present, route data holds
        /// a service id, and the manager registers that id. Each failure traces and throws
        /// ConfigurationErrorsException with a localized message.
        /// </summary>
        private ITokenService GetTokenService(ITokenManager tokenManager, RouteValueDictionary dataTokens)
        {
            if (dataTokens == null)
            {
                throw new ArgumentNullException("dataTokens");
            }
            if (tokenManager == null)
            {
                ObneZoTracer.Tracer.WriteError(
                    string.Format(
                        "[ObneZoRequiredAttribute.GetTokenService] Unable to find Token manager in Route data. Token Manager key was: {0}",
                        this.TokenManagerKey));
                throw new ConfigurationErrorsException(ObneZoLocaliser.RouteDataTokenManagerKeyNotFound(this.TokenManagerKey));
            }
            string routeDataObject = dataTokens.GetRouteDataObject<string>(this.TokenServiceIdKey);
            if (string.IsNullOrEmpty(routeDataObject))
            {
                ObneZoTracer.Tracer.WriteError(
                    string.Format(
                        "[ObneZoRequiredAttribute.GetTokenService] Unable to find the Token Service Id in Route data. Token Service Id key was: {0}",
                        this.TokenServiceIdKey));
                throw new ConfigurationErrorsException(ObneZoLocaliser.RouteDataTokenServiceIdKeyNotFound(this.TokenServiceIdKey));
            }
            // ContainsKey runs before indexing, so an unknown id gets the localized configuration
            // message.
            if (!tokenManager.Services.ContainsKey(routeDataObject))
            {
                ObneZoTracer.Tracer.WriteError(
                    string.Format(
                        "[ObneZoRequiredAttribute.GetTokenService] The Token manager does not contain the service: {0}",
                        routeDataObject));
                throw new ConfigurationErrorsException(ObneZoLocaliser.NoTokenServiceFound(routeDataObject));
            }
            ITokenServices services = tokenManager.Services;
            ITokenService service = services[routeDataObject];
            return service;
        }

        /// <summary>
        /// Returns null when the header holds the scheme but no token text, e.g. "ObneZo";
        /// otherwise the token service parses the text and may throw the token exceptions handled
        /// in OnActionExecuting.
        /// </summary>
        private static IToken DecodeAuthorizeHeader(string authorizeHeader, ITokenService tokenService)
        {
            if (tokenService == null)
            {
                throw new ArgumentNullException("tokenService");
            }
            if (string.IsNullOrEmpty(authorizeHeader))
            {
                throw new ArgumentNullException("authorizeHeader");
            }
            var tokenString = GetTokenString(authorizeHeader);
            if (string.IsNullOrEmpty(tokenString))
            {
                return null;
            }


            return tokenService.Deserialize(tokenString);
        }

        /// <summary>
        /// Example: "Basic x, ObneZo abc,def" becomes "ObneZo abc,def", then "abc,def", then
        /// "abc". The caller has already checked that the scheme name is present, so IndexOf does
        /// not return -1.
        /// </summary>
        private static string GetTokenString(string authorizeHeader)
        {
            if (string.IsNullOrEmpty(authorizeHeader))
            {
                throw new ArgumentNullException("authorizeHeader");
            }
            if (authorizeHeader.Length < ObneZoSchemeNameLength)
            {
                throw new ArgumentException(Resources.HeaderInvalid);
            }
            string str = authorizeHeader;
            if (!str.StartsWith(ObneZoSchemeName))
            {
                int index = str.IndexOf(ObneZoSchemeName, StringComparison.Ordinal);
                str = str.Substring(index).Trim();
            }
            str = str.Substring(ObneZoSchemeNameLength).Trim();
            int commaIndex = str.IndexOf(',');
            // A comma at position 0 does not cut, so ",abc" is returned whole. "ObneZo" alone
            // yields an empty string.
            if (commaIndex <= 0)
            {
                return str;
            }
            return str.Substring(0, commaIndex);
        }

        /// <summary>
        /// Compares raw key fields rather than the defaulted properties, so a key left null differs
        /// from one set to its default name. Claim types are compared in order, so [a, b] and [b,
        /// a] differ.
        /// </summary>
        public override bool Equals(object other)
        {
            var actionAttribute = other as ClaimsAuthRequiredAttribute;
            if (actionAttribute == null)
            {
                return false;
            }
            // The type check comes first, so null or another type returns false before the
            // reference check.
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return ((this.Order.Equals(actionAttribute.Order) &&
                     (Equals(actionAttribute.tokenManagerKey, this.tokenManagerKey) &&
                      Equals(actionAttribute.tokenServiceIdKey, this.tokenServiceIdKey) &&
                      Equals(actionAttribute.serviceRootHintKey, this.serviceRootHintKey) &&
                      Equals(actionAttribute.reqTokenTemplateKey, this.reqTokenTemplateKey) &&
                      this.claimTypes.SequenceEqual(actionAttribute.claimTypes)))
						&& actionAttribute.RequireAllClaimTypes.Equals(this.RequireAllClaimTypes))
                ;
        }

        /// <summary>
        /// Folds Order, each raw key, the claim type list object and RequireAllClaimTypes into one
        /// value by multiplying the running value by 397 and XORing the next hash, with null keys
        /// adding 0. Overflow wraps in C#'s default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int num = Order.GetHashCode();
            num = (397 * num) ^ ((tokenManagerKey != null) ? tokenManagerKey.GetHashCode() : 0);
            num = (397 * num) ^ ((tokenServiceIdKey != null) ? tokenServiceIdKey.GetHashCode() : 0);
            num = (397 * num) ^ ((serviceRootHintKey != null) ? serviceRootHintKey.GetHashCode() : 0);
            num = (397 * num) ^ ((reqTokenTemplateKey != null) ? reqTokenTemplateKey.GetHashCode() : 0);
            num = (397 * num) ^ ((claimTypes != null) ? claimTypes.GetHashCode() : 0);
			num = (397 * num) ^ RequireAllClaimTypes.GetHashCode();

            return num;
        }
    }
}
