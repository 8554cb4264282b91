using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.ActionResults;
using ConfigResources = Obrotro.DeliveryServices.Authentication.GallaVik.Properties.Resources;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes
{
    /// <summary>
    /// This is the filter attribute for the 'GallaVik' scheme Authorization header.
    /// In the event of failure of the tests applied by this attribute, a 403 status action
    /// result is provided; when the header is missing and a gateway is mapped, a challenge
    /// is issued instead.
    /// </summary>
    /// <remarks>
    /// This attribute is nothing but a series of tests agains the HTTP Authorization header.
    /// This header must be included in requests that are to pass through this attribute to
    /// derived controller actions.
    /// 
    /// The role of this attribute is to validate that the request includes a GallaVik 
    /// authorization header with the expected parameters.
    /// 
    /// There are three tests.
    /// 1.  Existence.  If the Authorization header does not exist, then a challenge is issued
    ///     if a gateway is mapped for the request, else it's Forbidden.
    /// 2.  Format.  A simple string test that the value starts with 'GallaVik '
    /// 3.  Name/value pairs.  The ';' separated pairs must be known parameters with quoted
    ///     base64 encoded values, and must include 'username', 'AGESessionId' and, when
    ///     <see cref="PasswordRequired"/> is set, 'password'.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, Inherited=false, AllowMultiple=false)]
    public class GallaVikAuthorizationHeaderAttribute : ActionFilterAttribute
    {
        public GallaVikAuthorizationHeaderAttribute()
        {
        }

        /// <summary>
        /// Indicates whether this attribute requires the password parameter or not.
        /// </summary>
        public bool PasswordRequired { get; set; }

        /// <summary>
        /// The scheme name for the Authorization header decoration
        /// </summary>
        public const string GallaVikSchemeName = "GallaVik";

        /// <summary>
        /// The prefix applied to a value of RFC compliant Authorization headers
        /// </summary>
        private const string GallaVikScheme = GallaVikSchemeName + " ";

        /// <summary>
        /// The Authorization request header key name
        /// </summary>
        private const string AuthorizationRequestHeader = "Authorization";

        /// <summary>
        /// The AGUserName parameter key
        /// </summary>
        [Localizable(false)]
        public static readonly string AGUserNameKey = "username";

        /// <summary>
        /// The AGPassword parameter key
        /// </summary>
        [Localizable(false)]
        public static readonly string AGPasswordKey = "password";

        /// <summary>
        /// The AGDomain parameter key
        /// </summary>
        [Localizable(false)]
        public static readonly string AGDomainKey = "domain";

        /// <summary>
        /// The AGProtocolVersion parameter key.
        /// </summary>
        [Localizable(false)]
        public static readonly string AGProtocolVersionKey = "ProtocolRevision";

        /// <summary>
        /// The AGESessionId parameter key
        /// </summary>
        [Localizable(false)]
        public static readonly string AGSessionIdKey = "AGESessionId";

        private static readonly HashSet<string> HeaderParameterNames = new HashSet<string>
        {
            AGUserNameKey,
            AGPasswordKey,
            AGDomainKey,
            AGProtocolVersionKey,
            AGSessionIdKey
        };


        /// <summary>
        /// The action <paramref name="filterContext"/> will have its Result set to a
        /// <see cref="GallaVikForbiddenActionResult"/> or a challenge if the requirement is not met.
        /// 
        /// This function sets the attribute's <see cref="IGallaVikAuthorizationConsumer.AuthorizationParameters"/>
        /// property to a Dictionary&lt;string, string&gt; of the name-value pairs contained
        /// in the GallaVik authorization header.  
        /// 
        /// If the pair "username" is missing or the response read is an empty string, the result will be a Forbidden result.
        /// </summary>
        /// <param name="filterContext">The controller request context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The parsed parameters are written into the controller, so a controller that cannot
            // receive them is treated as a server misconfiguration (500), not a client error.
            var consumer = filterContext.Controller as IGallaVikAuthorizationConsumer;
            if (consumer == null)
            {
                TraceHelper.Tracer.WriteError("Misconfigured controller, not IGallaVikAuthorizationHeaderConsumer: {0}", filterContext.Controller.GetType().Name);
                if (filterContext.HttpContext.Session != null) // null in unit tests
                {
                    filterContext.HttpContext.Session.Clear();
                    filterContext.HttpContext.Session.Abandon();
                }
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);

                return;
            }

            string authorizationHeader = filterContext.HttpContext.Request.Headers[AuthorizationRequestHeader];
            // A missing or whitespace-only header counts as absent and leads to the challenge
            // path, not to a scheme error.
            if (authorizationHeader == null || authorizationHeader.Trim().Length == 0)
            {
                // Need to determine a gateway will be able to respond to the ensueing challenge
                var gatewayMapper = ServiceLocation.GetInstanceOrDefault<IGatewayMapper>();
                // With no mapper there is no way to decide whether a challenge can be answered, so
                // this throws instead of returning a result.
                if (gatewayMapper == null)
                {
                    TraceHelper.Tracer.WriteError("GallaVikAuthorizationHeaderConsumer: no Authorization header, and no GateWayMapper...configuration error");
                    throw new ConfigurationErrorsException(ConfigResources.GatewayMapperMissing);
                }

                if (gatewayMapper.FindGateway(filterContext.HttpContext.Request) == null)
                {
                    TraceHelper.Tracer.WriteInformation("GallaVikAuthorizationHeaderConsumer: no Authorization header, and no mapped gateway...Forbidden");
                    CreateForbiddenActionResult(filterContext, GallaVikForbiddenActionResult.GatewayNotFound);

                    return;
                }

                // User potentially exists, issue the GallaVik challenge
                TraceHelper.Tracer.WriteInformation("GallaVikAuthorizationHeaderConsumer: no Authorization header, sending challenge");

                // clear any existing session this user might have to force re-issue of the challenge
                // next time the user requests a secure resource
                if (filterContext.HttpContext.Session != null) // null in unit tests
                {
                    filterContext.HttpContext.Session.Clear();
                    filterContext.HttpContext.Session.Abandon();
                }

                // The challenge reflects PasswordRequired, so the client is asked for a password
                // only when this action needs one.
                filterContext.Result = new IssueChallengeActionResult(PasswordRequired);

                return;
            }

            // The check is ordinal and case-sensitive, and it needs the trailing space, so
            // "gallavik x" or "GallaVik" alone is refused. The length test adds nothing once
            // StartsWith has passed.
            if (!authorizationHeader.StartsWith(GallaVikScheme) || authorizationHeader.Length < GallaVikScheme.Length)
            {
                // Forbidden
                TraceHelper.Tracer.WriteError("GallaVikAuthorizationHeaderConsumer: invalid Authorization header");
                CreateForbiddenActionResult(filterContext, GallaVikForbiddenActionResult.WrongAuthenticationScheme);

                return;
            }

            string headerParameters = authorizationHeader.Substring(GallaVikScheme.Length);
            // Empty segments, such as from a trailing ';', are skipped below. Each segment splits
            // on its first '=' only, so base64 padding '=' stays in the value.
            string[] parameters = headerParameters.Split(new[] { ';' });

            var headerValues = new Dictionary<string, string>();
            foreach (var parameterParts in (from parameter in parameters where !string.IsNullOrEmpty(parameter) select parameter.Split(new[] { '=' }, 2)))
            {
                if (parameterParts.Length == 2)
                {
                    parameterParts[0] = parameterParts[0].Trim();
                    parameterParts[1] = parameterParts[1].Trim();

                    if (HeaderParameterNames.Contains(parameterParts[0]))
                    {
                        var decodedHeaderValue = DecodeHeaderParamValue(parameterParts[1]);

                        if (decodedHeaderValue != null)
                        {
                            // Dictionary.Add throws on a repeated key, so a duplicated parameter
                            // such as two "username" entries raises an exception rather than
                            // giving a Forbidden result.
                            headerValues.Add(parameterParts[0], decodedHeaderValue);
                            continue;
                        }
                    }
                }

                // if we reach here then the parameter part length is not 2, or the parameter was not a known, decodable one
                TraceHelper.Tracer.WriteError(
                    "GallaVikAuthorizationHeaderConsumer: Unexpected header parameter found: {0}\r\n\tReturn Forbidden", parameterParts[0]);
                // A single unknown, undecodable or valueless parameter rejects the whole header.
                // Parsing stops at the first bad segment.
                CreateForbiddenActionResult(filterContext, GallaVikForbiddenActionResult.UnexpectedAuthorizationHeaderParameter);

                return;
            }

            CheckHeaderParams(filterContext, headerValues);

            // CheckHeaderParams reports failure only by setting Result, so the parameters are
            // handed to the controller only when it left Result null.
            if (filterContext.Result == null)
            {
                TraceHelper.Tracer.WriteVerbose("Setting Header Parameters into controller");
                // All went well, so set value into the controller action
                consumer.AuthorizationParameters = headerValues;
            }
        }

        /// <summary>
        /// Performs null/empty tests against the <paramref name="headerParams"/> collection
        /// </summary>
        /// <param name="filterContext"></param>
        /// <param name="headerParams"></param>
        /// <remarks>This actually functions as two tests;
        /// 1.  Have we got username and session id (and password if required) entries in the collection
        /// 2.  Does the username entry have a null/empty value
        /// </remarks>
        private void CheckHeaderParams(ActionExecutingContext filterContext, IDictionary<string, string> headerParams)
        {
            TraceHelper.Tracer.WriteVerbose("Checking Header Parameters");

            // Domain and ProtocolRevision are optional. Password is required only when
            // PasswordRequired is set.
            if (
                !(headerParams.ContainsKey(AGUserNameKey) && headerParams.ContainsKey(AGSessionIdKey)
                && (PasswordRequired == false || headerParams.ContainsKey(AGPasswordKey)))
                )
            {
                // missing or malformed header for type GallaVik
                if (TraceHelper.Tracer.TraceError)
                {
                    TraceHelper.Tracer.WriteError("GallaVikAuthorizationHeaderConsumer: invalid Authorization header, missing parameters:");
                    // The password is listed as missing even when it is not required, so this
                    // trace can name a key that did not cause the refusal.
                    foreach (var missingParameter in new[] { AGUserNameKey, AGSessionIdKey, AGPasswordKey }
                                                .Where(test => !headerParams.ContainsKey(test)))
                    {
                        TraceHelper.Tracer.WriteError("\t{0} is missing", missingParameter);
                    }
                    TraceHelper.Tracer.WriteError("Returning Forbidden");
                }
                CreateForbiddenActionResult(filterContext, GallaVikForbiddenActionResult.MissingRequiredAuthorizationHeaderKey);

                return;
            }
            // Only the username must be non-empty; an empty session id or password passes.
            if (string.IsNullOrEmpty(headerParams[AGUserNameKey]))
            {
                TraceHelper.Tracer.WriteError(
                    "GallaVikAuthorizationHeaderConsumer: invalid Authorization header, username was empty string.\r\nReturning Forbidden");
                CreateForbiddenActionResult(filterContext, GallaVikForbiddenActionResult.EmptyUsername);
                return;
            }
            TraceHelper.Tracer.WriteVerbose("Header parameters checked OK");

        }

        /// <summary>
        /// Clears the session and creates a
        /// <see cref="GallaVikForbiddenActionResult"/>
        /// </summary>
        /// <param name="filterContext">Driving controller's context</param>
        /// <param name="reason">Reason for the forbidden result</param>
        private static void CreateForbiddenActionResult(ActionExecutingContext filterContext, string reason)
        {
            // Every refusal also ends the server session, so no earlier sign-on state survives a
            // rejected request.
            if (filterContext.HttpContext.Session != null) // null in unit tests
            {
                filterContext.HttpContext.Session.Clear();
                filterContext.HttpContext.Session.Abandon();
            }

            filterContext.Result = new GallaVikForbiddenActionResult(reason);
        }

        /// <summary>
        /// Attempts to Base64 decode a string and covert the bytes to a string using UTF8 encoding.  If
        /// the string passed in does not begin and end with a quote (") character, or cannot be
        /// decoded, then null is returned
        /// </summary>
        /// <param name="value">The value to base 64 decode</param>
        [Localizable(false)]
        private static string DecodeHeaderParamValue(string value)
        {
            string decodedValue = null;

            try
            {
                // Values must be wrapped in double quotes. Unquoted input returns null without
                // tracing, which the caller treats as an unexpected parameter.
                if (value.StartsWith("\"") && value.EndsWith("\""))
                {
                    string encodedValue = value.Substring(1, value.Length - 2); // remove quotes

                    //  must be a base64 encoded value
                    byte[] decodedBytes = Convert.FromBase64String(encodedValue);
                    // Invalid UTF-8 bytes do not throw; they decode to replacement characters, so
                    // only malformed base64 reaches the catch. For example, "\"YWJj\"" decodes to
                    // "abc".
                    decodedValue = Encoding.UTF8.GetString(decodedBytes);
                }
            }
            catch (Exception)
            {
                TraceHelper.Tracer.WriteError("gallaVikAuthorizationHeaderAttribute: invalid encoded value");
            }

            return decodedValue;

        }
        public override bool Equals(object obj)
        {
            var other = obj as GallaVikAuthorizationHeaderAttribute;
            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            if (PasswordRequired != other.PasswordRequired)
            {
                return false;
            }
            
            return true;
        }

        public override int GetHashCode()
        {
            // Equality depends on Order and PasswordRequired only, so the hash combines exactly
            // those two fields to stay consistent with Equals.
            return Order.GetHashCode() * 397 ^ PasswordRequired.GetHashCode();
        }
    }
}
