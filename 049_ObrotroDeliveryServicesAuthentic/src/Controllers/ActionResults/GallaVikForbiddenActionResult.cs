using System.Globalization;
using System.Net;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.ActionResults
{
    /// <summary>
    /// This ActionResult class represents an action result for an HTTP 403 status.
    /// It will also include a Header entry X-Obrotro-SSOFailure-Reason indicating the nature of the failure.
    /// </summary>
    public class GallaVikForbiddenActionResult : HttpStatusActionResult
    {
        /// <summary>
        /// Construct a GallaVikForbiddenActionResult instance
        /// </summary>
        public GallaVikForbiddenActionResult(string reason)
            : base(HttpStatusCode.Forbidden)
        {
            // A null or empty reason becomes Unknown, so the reason header is never sent empty.
            Reason = (string.IsNullOrEmpty(reason)) ? Unknown : reason;
        }

        /// <summary>
        /// The percieved reason the Forbidden request occurred
        /// </summary>
        public string Reason { get; protected set; }

        /// <summary>
        /// The name of the header to be included in the response.  The value will be
        /// the <see cref="Reason"/>.
        /// </summary>
        public const string ReasonHeaderName = "X-Obrotro-SSOFailure-Reason";

        /// <summary>
        /// The Authorization header provided in the request is not for the GallaVik scheme
        /// </summary>
        public const string WrongAuthenticationScheme = "WrongAuthenticationScheme";

        /// <summary>
        /// The GallaVik scheme Authorization header was malformed.  One or more of the key/value
        /// pairs required was not found.
        /// </summary>
        public const string MissingRequiredAuthorizationHeaderKey = "MissingRequiredAuthorizationHeaderKey";

        /// <summary>
        /// The GallaVik scheme Authorization header was malformed.  One or more unexpected key/value
        /// pairs were included.
        /// </summary>
        public const string UnexpectedAuthorizationHeaderParameter = "UnexpectedAuthorizationHeaderParameter";

        /// <summary>
        /// Access was forbidden owing to an empty username in the CitirxAGBasic scheme Authorization header
        /// </summary>
        public const string EmptyUsername = "EmptyUsername";

        /// <summary>
        /// It is usual to include additional information detailing the reason for this type of error.  However,
        /// if this information is not available, then the <see cref="Unknown"/> value is used.
        /// </summary>
        public const string Unknown = "Unknown";

        /// <summary>
        /// Returned from the Access Gateway web service when the credentials supplied were invalid
        /// </summary>
        public const string BadCredentials = "BadCredentials";

        /// <summary>
        /// The Access Gateway web service returned an error
        /// </summary>
        public const string WebServiceCallbackFailed = "WebServiceCallbackFailed";

        /// <summary>
        /// Communications with the Access Gateway failed
        /// </summary>
        public const string WebServiceCommsFailed = "WebServiceCommsFailed";

        /// <summary>
        /// A corresponding Access Gateway for the current request is not configured
        /// </summary>
        public const string GatewayNotFound = "GatewayNotFound";

        /// <summary>
        /// Returns a string representation of this result object
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "GallaVikForbiddenActionResult({0}, '{1}')", this.StatusCode, this.Reason);
        }

        /// <summary>
        /// Executes the status result and adds the <see cref="ReasonHeaderName"/> header
        /// carrying the <see cref="Reason"/> to the response
        /// </summary>
        /// <param name="context">The controller context</param>
        public override void ExecuteResult(ControllerContext context)
        {
            // The base status result runs first and the header is added afterwards, to the same
            // response.
            base.ExecuteResult(context);
            context.HttpContext.Response.Headers.Add(ReasonHeaderName, Reason);
        }
    }
}
