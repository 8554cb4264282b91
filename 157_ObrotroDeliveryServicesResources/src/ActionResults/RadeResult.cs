namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults
{
    using System.Text;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// Action result for Rade which sends back the message parameter
    /// text with no encoding whatsoever
    /// </summary>
    public class RadeResult : ActionResult
    {
        /// <summary>
        /// Message to respond with (in the raw)
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The encoding to use for the message. If this is null it defaults to UTF8
        /// 
        /// Only used when Message is not null
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Method which actually executes the result
        /// </summary>
        /// <param name="context">Context which has the response</param>
        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;

            // A null Encoding falls back to UTF-8; the encoding is set even when there is no
            // message to write.
            response.ContentEncoding = this.Encoding ?? Encoding.UTF8;

            // A null Message leaves the body empty. The text is written as is, with no HTML or XML
            // encoding, so callers must pass exactly the bytes the client expects.
            if (this.Message != null)
            {
                response.Output.Write(this.Message);
                // Flushing pushes the text to the client now instead of waiting for the response
                // to finish.
                response.Output.Flush();
            }
        }
    }
}
