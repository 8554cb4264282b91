namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Web;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

    /// <summary>
    /// MVC <see cref="ActionResult"/> object representing errors that occurred within the service, 
    /// including additional error headers for later retrieval in client-side logs.
    /// </summary>
    public class PnaErrorResult : HttpStatusActionResult
    {
        /// <summary>
        /// HTTP header containing the Delivery Protocol error id.
        /// </summary>
        private const string DpErrorIdHeader = "DPErrorId";

        /// <summary>
        /// HTTP header containing the Delivery Protocol error text.
        /// </summary>
        private const string DpErrorHeader = "DPError";

        /// <summary>
        /// Tracer that is used by the class.
        /// </summary>
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Defaults to HTTP 500; the error headers are added on top of that status rather than
        /// replacing it.
        /// </summary>
        public PnaErrorResult()
            : base(HttpStatusCode.InternalServerError)
        {
            // Created here and never reassigned, so callers can add entries without a null check.
            this.AdditionalHeaders = new Dictionary<string, string>();
        }

        public string ErrorId { get; set; }

        public string ErrorText { get; set; }

        public Dictionary<string, string> AdditionalHeaders { get; private set; }

        /// <summary>
        /// Executes the action result, adding the error headers to the response.
        /// </summary>
        /// <param name="context">The controller context to use when executing the action result.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            tracer.WriteVerbose(@"PNA Error Result ID:{0} Text:'{1}'", this.ErrorId ?? string.Empty, this.ErrorText ?? string.Empty);

            IDictionary<string, string> headers = this.AdditionalHeaders;
            // Both error headers are written only when an id is present; error text without an id
            // never reaches the client. Missing text is sent as an empty header value.
            if (!string.IsNullOrEmpty(this.ErrorId))
            {
                // Indexer assignment overwrites any same-named entry a caller placed in
                // AdditionalHeaders, so the id and text set here always win.
                headers[DpErrorIdHeader] = this.ErrorId;
                headers[DpErrorHeader] = this.ErrorText ?? string.Empty;
            }

            if (headers != null && headers.Count > 0)
            {
                HttpResponseBase response = context.HttpContext.Response;
                foreach (KeyValuePair<string, string> requestHeader in headers)
                {
                    tracer.WriteVerbose(@"PNA Error Result Header {0} = '{1}'", requestHeader.Key, requestHeader.Value);
                    response.AddHeader(requestHeader.Key, requestHeader.Value);
                }
            }

            // Headers are added before the base result runs so they are present when the status is
            // written.
            base.ExecuteResult(context);
        }

        public override string ToString()
        {
            return String.Format("PnaErrorResult({0}, '{1}')", ErrorId, ErrorText ?? String.Empty);
        }
    }
}
