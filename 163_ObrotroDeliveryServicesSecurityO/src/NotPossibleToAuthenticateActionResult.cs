using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Security.ObneZo.Helpers;

namespace Obrotro.DeliveryServices.Security.ObneZo
{
    /// <summary>
    /// Represents a <see cref="T:System.Web.Mvc.ActionResult"/> that will indicate
    /// that it is not possible to authenticate the caller.
    /// </summary>
    public class NotPossibleToAuthenticateActionResult : ActionResult
    {
        /// <summary>
        /// The inner exception, which may be <c>null</c>.
        /// </summary>
        private readonly Exception inner;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotPossibleToAuthenticateActionResult" /> class.
        /// </summary>
        public NotPossibleToAuthenticateActionResult()
        {
            this.inner = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotPossibleToAuthenticateActionResult" /> class bound to a given
        /// exception.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public NotPossibleToAuthenticateActionResult(Exception exception)
        {
            this.inner = exception;
        }

        /// <summary>
        /// Responds that authentication is not possible.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the <paramref name="context"/> is null.
        /// </exception>
        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Without an HTTP response there is nothing to set; in that case the failure is not
            // logged either.
            if (context.HttpContext != null && context.HttpContext.Response != null)
            {
                // Being unable to authenticate is reported as a server error, not as a 401, so
                // clients do not retry with a challenge.
                context.HttpContext.Response.StatusCode = 500;
                // The inner exception may be null when the parameterless constructor was used.
                ObneZoLogger.LogAuthenticationNotPossible(this.inner);
            }
        }
    }
}
