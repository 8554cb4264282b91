/*
 * Sends an object as an XML HTTP response. The constructor defaults to text/xml and status 200.
 * ExecuteResult writes the content type, encoding and status onto the response before any body,
 * then serializes Data straight to the output stream.
 */
using System;
using System.Net;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults
{
    /// <summary>
    /// Action result representing XML content that will be serialized.
    /// </summary>
    public class XmlResult : ActionResult
    {
        /// <summary>
        /// UTF-8 without a byte-order mark, shared by every instance and exposed to subclasses.
        /// </summary>
        protected static readonly Encoding Encoding = new UTF8Encoding(false);
        private static readonly Tracer tracer = TraceHelper.Tracer;

        public XmlResult()
        {
            ContentType = "text/xml";
            StatusCode = HttpStatusCode.OK;
        }

        public object Data { get; set; }
        public string ContentType { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            var httpResponse = context.HttpContext.Response;

            httpResponse.ContentType = ContentType;
            httpResponse.ContentEncoding = Encoding;
            httpResponse.StatusCode = (int)StatusCode;

            tracer.WriteVerbose("Returning XML response Status:{0} ContentType:'{1}' Encoding:{2}", StatusCode, ContentType, Encoding);

            // A null Data leaves the body empty, so only the headers and status are sent.
            if (Data != null)
            {
                // serialize and send the XML response content
                XmlFormatterUtilities.Format(Data, httpResponse.OutputStream, null);

                // trace the XML response
                if (tracer.TraceVerbose)
                {
                    // Serializes Data a second time into a string, and only when verbose tracing
                    // is on.
                    tracer.WriteVerbose("Response XML content:\r\n{0}", XmlFormatterUtilities.Format(Data));
                }
            }
        }
    }
}
