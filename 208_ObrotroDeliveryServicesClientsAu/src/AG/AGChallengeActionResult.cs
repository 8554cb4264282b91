using System;
using System.Net;
using System.Web.Mvc;

namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    /// <summary>
    /// Set WWW-Authenticate header back to HttpResponse
    /// </summary>
    public class AGChallengeActionResult : ActionResult {
        /// <summary>
        /// Copies the gateway's challenge onto the outgoing response so the browser can answer it.
        /// </summary>
        private const string AuthenticateHeaderName = "WWW-Authenticate";

        private WebHeaderCollection Headers { get; set; }

        /// <param name="responseFromDSAGservice">A 401 response from DS service in response to AG authentication request. responseFromDSAGservice must not be null and has HttpStatusCode 401. </param>
        public AGChallengeActionResult(HttpWebResponse responseFromDSAGservice) {
            if (responseFromDSAGservice == null) {
                throw new ArgumentNullException("responseFromDSAGservice");
            }

            // Only a 401 carries a challenge worth relaying; any other status is rejected and
            // recorded in Data.
            if (responseFromDSAGservice.StatusCode != HttpStatusCode.Unauthorized) {
                ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException("responseFromDSAGservice", "StatusCode != 401");
                ex.Data["StatusCode"] = responseFromDSAGservice.StatusCode;
                throw ex;
            }

            this.Headers = responseFromDSAGservice.Headers;
        }

        /// <summary>
        /// Set WWW-Authenticate header and response code 401 to challenge client for new AG authentication
        /// </summary>
        public override void ExecuteResult(ControllerContext context) {
            var response = context.HttpContext.Response;
            response.StatusCode = 401;
            // The body is cleared so that only the status and challenge header reach the client.
            response.ClearContent();

            if (this.Headers != null) {
                string authHeader = this.Headers[AuthenticateHeaderName];
                // If the header is missing, a bare 401 is still sent.
                if (authHeader != null) {
                    response.Headers.Add(AuthenticateHeaderName, authHeader);
                }
            }
        }
    }
}
