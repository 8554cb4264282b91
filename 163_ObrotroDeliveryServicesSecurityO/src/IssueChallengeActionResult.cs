using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.ObneZo
{
    /// <summary>
    /// Represents a <see cref="T:System.Web.Mvc.ActionResult"/> that will issue a claims-auth
    /// challenge to the caller.
    /// </summary>
    public class IssueChallengeActionResult : ActionResult
    {
        /// <summary>
        /// The format for the 'Authenticate' Header.
        /// </summary>
        private const string AuthenticateHeaderFormat = "{0} realm=\"{1}\", reqtokentemplate=\"{2}\", reason=\"{3}\", locations=\"{4}\", serviceroot-hint=\"{5}\"";

        /// <summary>
        /// The format for the Location Header.
        /// </summary>
        private const string LocationHeaderFormat = "{0}{1}";

        private readonly ITokenService tokenService;
        private readonly string requiredTokenTemplate;
        private readonly string reason;
        private readonly string serviceRootHint;

        /// <summary>
        /// Initializes a new instance of the <see cref="IssueChallengeActionResult" /> class.
        /// </summary>
        /// <param name="service">
        /// The Token Service for which to challenge.
        /// </param>
        /// <param name="reqTokenTemplate">
        /// The required token template.
        /// </param>
        /// <param name="challengeReason">
        /// The reason for the challenge.
        /// </param>
        /// <param name="serviceRootHint">
        /// The hint as to the root path of the authentication service (where the login body resides).
        /// </param>
        public IssueChallengeActionResult(ITokenService service, string reqTokenTemplate, string challengeReason, string serviceRootHint)
        {
            // A null service would make the trusted-issuer check below throw a
            // NullReferenceException, so it is rejected first with a named argument.
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            // A challenge with no issuer locations leaves the client nowhere to get a token, so an
            // empty or missing issuer set is a configuration error raised at construction rather
            // than at response time.
            if (service.TrustedIssuers == null || service.TrustedIssuers.Count <= 0)
            {
                ObneZoTracer.Tracer.WriteError("The following token service must have trusted issuers: {0}", service.Id);
                throw new ConfigurationErrorsException(ObneZoLocaliser.TokenServiceNoTrustedIssuers(service.Id));
            }

            this.tokenService = service;
            this.requiredTokenTemplate = reqTokenTemplate;
            this.reason = challengeReason;
            this.serviceRootHint = serviceRootHint;
        }

        /// <summary>
        /// Gets the reason for issuing the challenge.
        /// </summary>
        public string Reason
        {
            get
            {
                return this.reason;
            }
        }

        /// <summary>
        /// Gets the required token template, which will be issued if a challenge is authenticated
        /// successfully.
        /// </summary>
        public string RequiredTokenTemplate
        {
            get
            {
                return this.requiredTokenTemplate;
            }
        }

        /// <summary>
        /// Gets the <see cref="ITokenService"/> for which to challenge.
        /// </summary>
        public ITokenService TokenService
        {
            get
            {
                return this.tokenService;
            }
        }

        /// <summary>
        /// Gets the service root hint as specified by the challenge.
        /// </summary>
        public string ServiceRootHint
        {
            get
            {
                return this.serviceRootHint;
            }
        }

        /// <summary>
        /// Challenges the client.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the context is null.
        /// </exception>
        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The constructor already requires issuers, but the service's issuer collection could
            // be emptied later; in that case, or with no response to write to, nothing is sent and
            // the action's default status stands.
            if (this.tokenService == null || this.tokenService.TrustedIssuers == null || this.tokenService.TrustedIssuers.Count <= 0 ||
                context.HttpContext == null || context.HttpContext.Response == null)
            {
                return;
            }

            HttpResponseBase response = context.HttpContext.Response;

            // The 401 status and the authenticate header travel together; the header carries the
            // realm, template, reason, issuer locations and service root hint for the client.
            response.StatusCode = 401;

            // concatenated list of the issuers' locations
            string allIssuersLocation = this.tokenService.TrustedIssuers.Keys.Select(this.GetLocation())
                                                            .Where(issuer => issuer != string.Empty)
                                                            .Distinct()
                                                            .ToList()
                                                            .Aggregate(string.Empty, Location());

            // Values go into the quoted header fields unescaped, so a reason or template
            // containing a double quote would change how the header parses.
            response.AddHeader(
                ClaimsAuthRequiredAttribute.AuthenticateHeaderName,
                string.Format(
                                IssueChallengeActionResult.AuthenticateHeaderFormat, 
                                ClaimsAuthRequiredAttribute.ObneZoSchemeName, 
                                this.tokenService.Id,
                                this.requiredTokenTemplate,
                                this.reason,
                                allIssuersLocation,
                                CanonicaliseUrl(serviceRootHint)));
        }

        /// <summary>
        /// A function that creates the location header, in the form of the issuer's location.
        /// </summary>
        /// <returns>
        /// the location header value.
        /// </returns>
        [System.ComponentModel.Localizable(false)]
        private static Func<string, string, string> Location()
        {
            // The separator is added only once something has been accumulated, so two locations A
            // and B give "A|B" with no leading "|"; a null argument formats as nothing.
            return
                (current, location) =>
                current + string.Format(LocationHeaderFormat, current.Length > 0 ? "|" : null, location);
        }

        /// <summary>
        /// A function that gets an issuer's location.
        /// </summary>
        /// <returns>
        /// The function that retrieves an issuer's location.
        /// </returns>
        private Func<string, string> GetLocation()
        {
            // The issuer id comes from the dictionary's own keys, so the indexer lookup finds an
            // entry; a null Location canonicalises to an empty string.
            return issuerId => CanonicaliseUrl(this.tokenService.TrustedIssuers[issuerId].Location);
        }

        /// <summary>
        /// Canonicalise the specified <paramref name="url"/> such that it is
        /// returned as a <c>string</c>.
        /// </summary>
        /// <param name="url">
        /// The URL to canonicalise. May be <c>null</c>.
        /// </param>
        /// <returns>
        /// The <paramref name="url"/> canonicalised as a <c>string</c>. Note, in the 
        /// event that the <paramref name="url"/> is <c>null</c>, an empty string will
        /// be returned rather than <c>null</c>. Otherwise the string form of the
        /// <paramref name="url"/> is canonicalised as by <see cref="CanonicaliseUrl(string)"/>.
        /// </returns>
        public static string CanonicaliseUrl(Uri url)
        {
            // A null Uri maps to an empty string so callers never receive null.
            return url == null ? string.Empty : CanonicaliseUrl(url.ToString());
        }

        /// <summary>
        /// Canonicalise the specified url.
        /// </summary>
        /// <param name="url">
        /// The URL to canonicalise. May be <c>null</c> and so return an empty string if this is the case.
        /// </param>
        /// <returns>
        /// The specified <paramref name="url"/> canonicalised. Note, a <c>null</c> reference
        /// will never be returned. If the url is already well-formed then it is returned as is, otherwise 
        /// an attempt will be made to 'fix' the url by escaping it. If the result is still not
        /// a well-formed absolute url then a <c>string.Empty</c> will be returned.
        /// </returns>
        public static string CanonicaliseUrl(string url)
        {
            // Null and empty both return an empty string, which the location list later filters
            // out.
            if (string.IsNullOrEmpty(url))
            {
                ObneZoTracer.Tracer.WriteWarning("[IssueChallengeActionResult.CanonicaliseUrl] Empty string url provided.");
                return string.Empty;
            }
 
            // this should be OK, assumption: if it's well-formed then it must
            // be absolute and so does not need further messing about with.
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return url;
            }

            // attempt to correct this url by escaping it; only a well-formed
            // absolute result is accepted.
            string convertedUrl = Uri.EscapeUriString(url);
            // Escaping can fix stray spaces or similar characters, but a relative URL stays
            // relative and becomes an empty string here.
            convertedUrl = Uri.IsWellFormedUriString(convertedUrl, UriKind.Absolute) ? convertedUrl : string.Empty;
            // The error is only written when error tracing is on and the result is empty.
            if (ObneZoTracer.Tracer.TraceError && string.IsNullOrEmpty(convertedUrl))
            {
                ObneZoTracer.Tracer.WriteError(
                                    "[IssueChallengeActionResult.CanonicaliseUrl] Unable to create a well-formed url from: {0} returning an empty string", 
                                    url);
            }

            return convertedUrl;
        }
    }
}
