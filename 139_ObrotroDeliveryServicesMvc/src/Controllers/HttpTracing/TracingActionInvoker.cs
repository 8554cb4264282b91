/*
 * Wraps MVC action invocation with verbose traces. A start line with the method and URL is written
 * when the action is invoked. Before the result is executed, a summary of the result and an end
 * line follow. Nothing is traced and no extra work is done unless verbose tracing is on, and the
 * base invoker runs the same either way.
 */
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.HttpTracing
{
    /// <summary>
    /// Adjusts MVC action method invocation logic to trace inbound/outbound HTTP messages.
    /// </summary>
    public class TracingActionInvoker : ControllerActionInvoker
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Traces before the base call, so the start line appears even if the action or its filters
        /// then fail.
        /// </summary>
        public override bool InvokeAction(ControllerContext controllerContext, string actionName)
        {
            if (tracer.TraceVerbose)
            {
                // verbosely trace the request start
                var httpContext = controllerContext.HttpContext;
                var request = httpContext.Request;
                tracer.WriteVerbose("HTTP Request Start: {0} {1}", request.HttpMethod, request.Url);
            }

            // Invoke to the action
            return base.InvokeAction(controllerContext, actionName);
        }

        /// <summary>
        /// The end line is written before base.InvokeActionResult, so it comes before anything the
        /// result itself writes or traces.
        /// </summary>
        protected override void InvokeActionResult(ControllerContext controllerContext, ActionResult actionResult)
        {
            if (tracer.TraceVerbose)
            {
                // verbosely trace the response
                ReportActionResult(actionResult);

                // verbosely trace the request end
                tracer.WriteVerbose("HTTP Request End");
            }

            // pass the result back to be actually sent back to the client
            base.InvokeActionResult(controllerContext, actionResult);
        }

        private static void ReportActionResult(ActionResult actionResult)
        {
            // trace the message and binary content (if any) based on its type
            if (actionResult is HttpStatusActionResult)
            {
                ReportStatusResult((HttpStatusActionResult)actionResult);
                return;
            }
            // Matched by runtime type, so subclasses such as PreSerializedXmlActionResult are
            // reported as content; the first matching branch wins.
            if (actionResult is ContentResult)
            {
                ReportContentResult((ContentResult)actionResult);
                return;
            }
            if (actionResult is XmlResult)
            {
                ReportXmlResult((XmlResult)actionResult);
                return;
            }
            if (actionResult is FileContentResult)
            {
                ReportFileContentResult((FileContentResult)actionResult);
                return;
            }

            // otherwise reportable is something opaque, yet traceable
            tracer.WriteVerbose("  HTTP Request Response:\r\n{0}", actionResult);
        }

        private static void ReportStatusResult(HttpStatusActionResult httpStatusResponse)
        {
            tracer.WriteVerbose("  HTTP Request Response: Status {0}", httpStatusResponse.StatusCode);
        }

        private static void ReportContentResult(ContentResult contentResult)
        {
            tracer.WriteVerbose("  HTTP Request Response: Content type '{0}':\r\n{1}", contentResult.ContentType, contentResult.Content);
        }

        private static void ReportXmlResult(XmlResult xmlResult)
        {
            // Serializes the data again only for the trace; the response body is serialized
            // separately when the result runs.
            tracer.WriteVerbose("  HTTP Request Response: Status {0} XML:\r\n{1}", xmlResult.StatusCode, XmlFormatterUtilities.Format(xmlResult.Data));
        }

        private static void ReportFileContentResult(FileContentResult fileContentResult)
        {
            // A null byte array is reported as 0 bytes with an empty summary.
            var content = fileContentResult.FileContents ?? new byte[0];
            // Hex of at most the first 20 bytes, joined by dashes. For example, bytes 0x01 and
            // 0xAB give "01-AB", and 25 bytes give 20 pairs followed by "-...".
            var summary = string.Join("-", content.Take(20).Select((byteValue) => byteValue.ToString("X2")).ToArray()) + (content.Length > 20 ? "-..." : "");
            tracer.WriteVerbose("  HTTP Request Response: Binary {0} bytes: {1}", content.Length, summary);
        }
    }
}
