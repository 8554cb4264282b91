using System.Text;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults
{
    /// <summary>
    /// Action result representing XML content that has already been serialized. Pass the serialized content to the 
    /// constructor. Override the Content, ContentType and ContentEncoding properties to set content type information.
    /// </summary>
    /// <remarks>The default content type is XML using a UTF-8 encoding and no byte-order mark.</remarks>
    public class PreSerializedXmlActionResult : ContentResult
    {
        /// <summary>
        /// A UTF-8 encoding without a byte-order mark, so no preamble bytes come before the XML.
        /// </summary>
        protected static readonly Encoding defaultEncoding = new UTF8Encoding(false);
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Callers may still replace ContentType and ContentEncoding after construction, because
        /// the base class reads them at execution time.
        /// </summary>
        public PreSerializedXmlActionResult()
            : base()
        {
            // Set content type information for the correct XML representation
            ContentType = "text/xml";
            ContentEncoding = defaultEncoding;
        }

        public PreSerializedXmlActionResult(string content)
            : this()
        {
            Content = content;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            // The whole content is written to the trace, which can be large for big documents.
            tracer.WriteVerbose("Returning XML response ContentType:'{0}' Encoding:'{1}'\r\n{2}", ContentType, ContentEncoding, Content);

            base.ExecuteResult(context);
        }
    }
}
