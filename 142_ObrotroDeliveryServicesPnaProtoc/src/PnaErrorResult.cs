using System.Collections.Generic;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    /// <summary>
    /// Custom result for error responses to Pna requests
    /// </summary>
    public class PnaErrorResult : HttpStatusActionResult
    {
        /// <summary>
        /// Http error header for login point name
        /// </summary>
        private const string DpErrorIdHeader = "DPErrorId";

        /// <summary>
        /// Http error header for login point error description
        /// </summary>
        private const string DpErrorHeader = "DPError";

        /// <summary>
        /// Tracer
        /// </summary>
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Initializes a new instance of the PnaErrorResult class.
        /// </summary>
        public PnaErrorResult()
            : base(HttpStatusCode.InternalServerError)
        {
            // Every error result, protocol errors included, uses HTTP 500, and the client tells
            // them apart by DPErrorId. The dictionary starts empty so callers can add headers
            // before execution.
            this.AdditionalHeaders = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the error ID
        /// </summary>
        public string ErrorId { get; set; }

        /// <summary>
        /// Gets or sets the error text
        /// </summary>
        public string ErrorText { get; set; }

        /// <summary>
        /// Gets a dictionary of other header names and values.
        /// </summary>
        public Dictionary<string, string> AdditionalHeaders { get; private set; }

        /// <summary>
        /// Enables processing of the result of an action method by a custom type that inherits from <see cref="T:System.Web.Mvc.ActionResult" />.
        /// </summary>
        /// <param name="context">The context in which the result is executed. The context information includes the
        /// controller, HTTP content, request context, and route data.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            tracer.WriteVerbose(
                "PNA Error Result ID:{0} Text:'{1}'",
                ErrorId ?? "",
                ErrorText ?? "");

            Dictionary<string, string> headers = this.AdditionalHeaders;
            // Both headers are sent only when an error ID exists; DPError is then present even if
            // empty. Without an ID, the client gets only the status and any additional headers.
            if (!string.IsNullOrEmpty(ErrorId))
            {
                // These entries overwrite any same-named entries a caller placed in
                // AdditionalHeaders.
                headers[DpErrorIdHeader] = ErrorId;
                headers[DpErrorHeader] = ErrorText ?? string.Empty;
            }

            if (headers != null
                && headers.Count > 0)
            {
                var response = context.HttpContext.Response;
                foreach (var headerKvp in headers)
                {
                    tracer.WriteVerbose(
                        "PNA Error Result Header {0} = '{1}'",
                        headerKvp.Key,
                        headerKvp.Value);
                    response.AddHeader(headerKvp.Key, headerKvp.Value);
                }
            }

            // Headers are added before the base result runs, so they go out with the 500 response.
            base.ExecuteResult(context);
        }
    }
}
