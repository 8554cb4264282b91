using System;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults
{
    /// <summary>
    /// Action result representing an HTTP status response.
    /// </summary>
    /// <remarks>
    /// An HTTP response is formed based on the HTTP status code, an optional message and an optional error reason
    /// header. The caller can elect to use a particular HTTP status code, and if the message is not provided then the
    /// various HTTP status codes are comprehensive enough on their own.
    /// </remarks>
    public class HttpStatusActionResult
        : ActionResult
    {
        /// <summary>
        /// With no arguments this defaults to 200 OK.
        /// </summary>
        public HttpStatusActionResult() : this(HttpStatusCode.OK)
        {
        }

        public HttpStatusActionResult(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusActionResult(HttpStatusCode statusCode, string message)
            : this(statusCode)
        {
            Message = message;
        }

        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string ErrorReason { get; set; }

        private const string HeaderKeyObrotroErrorReason = "X-Obrotro-Error-Reason";
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// The status code is set before the body is cleared and written, and tracing happens only
        /// when verbose tracing is enabled.
        /// </summary>
        public override void ExecuteResult(ControllerContext context)
        {
            var httpResponse = context.HttpContext.Response;

            if (tracer.TraceVerbose)
            {
                // verbosely trace the status and error reason (if any)
                if (string.IsNullOrEmpty(ErrorReason))
                {
                    tracer.WriteVerbose("HTTP Status response {0}", StatusCode);
                }
                else
                {
                    tracer.WriteVerbose("HTTP Status response {0} ({1})", StatusCode, ErrorReason);
                }
            }

            // send it back
            httpResponse.StatusCode = (int)StatusCode;
            // Content already written to the output buffer is discarded, so only the optional
            // message below reaches the client.
            httpResponse.ClearContent();

            // A null message leaves the body empty, while an empty string still writes a bare line
            // terminator.
            if (Message != null)
            {
                httpResponse.Output.WriteLine(Message);
            }

            // The reason header is only added when a reason is set, so a null or empty reason
            // sends no header at all.
            if (!string.IsNullOrEmpty(ErrorReason))
            {
                httpResponse.AppendHeader(HeaderKeyObrotroErrorReason, ErrorReason);
            }
        }

        /// <summary>
        /// The message and reason show as empty quotes when null.
        /// </summary>
        public override string ToString()
        {
            return string.Format("HttpStatusActionResult([StatusCode: {0}], [Message: '{1}'] [ErrorReason: '{2}'])", 
                StatusCode, Message, ErrorReason);
        }
    }
}
