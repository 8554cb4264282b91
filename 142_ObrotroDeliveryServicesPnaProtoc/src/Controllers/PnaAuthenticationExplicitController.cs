using System;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Adaptors;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Controllers
{
    /// <summary>
    /// PNA Authentication Explicit controller
    /// </summary>
    [ValidateInput(false)]
    public class PnaAuthenticationExplicitController : Controller, IExplicitLogicConsumer
    {
        /// <summary>
        /// Gets or sets ExplicitLogic is from Explicit.Core.ExplicitLogicConsumerAttribute
        /// </summary>
        public IExplicit ExplicitLogic { get; set; }

        /// <summary>
        /// Implements the PNA http POST /Authentication/ChangePassword protocol (V1 only).
        /// The request xml is bound using AdminProtocolXmlModelBinder attribute.
        /// Loosely methods handling this type of data are declared typed
        /// <see cref="AdminProtocol.TRequestChangePassword"/>
        /// Where possible PnaProtocol exceptions defined in
        /// <see cref="PnaAuthenticationLogic"/> are returned to client as appropriate strings.
        /// The language of these strings is done in the PnaAuthenticationLogic.
        /// 
        /// </summary>
        /// <param name="xmlMessage">xml http content</param>
        /// <returns>xml payload representing AdminProtocol TResponseChangePassword</returns>
        [HttpPost]
        [ExplicitLogicConsumer]
        public ActionResult ChangePassword(
            [ModelBinder(typeof(AdminProtocolXmlModelBinder))]
            AdminProtocol.TRequestChangePassword xmlMessage)
        {
            // The binder returns null for an unreadable body, a non-Admin-Protocol message or a
            // message of another type. All of these become the CharlotteErrorOther ID with HTTP
            // 500.
            if (xmlMessage == null)
            {
                return new PnaErrorResult() {ErrorId = PnaAuthenticationLogic.CharlotteError};
            }

            try
            {
                // If ExplicitLogic is null, the constructor throws ArgumentNullException. That
                // lands in the general catch and becomes an error result with no error ID.
                PnaAuthenticationLogic pnaLogic = new PnaAuthenticationLogic(this.ExplicitLogic);
                string responseXml = pnaLogic.ChangePassword(xmlMessage);
                return PnaContent(responseXml);
            }
            catch (PnaAuthenticationException e)
            {
                TraceHelper.Tracer.WriteError(
                    "PnaAuthenticationExplicitController: PnaAuthenticationException from change password {0}",
                    e);
                // Protocol errors send their ID to the client in the DPErrorId header. They are
                // traced here but not written to the event log.
                return new PnaErrorResult() {ErrorId = e.ErrorId};
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteError(
                    "PnaAuthenticationExplicitController: Exception from change password {0}",
                    e);
                LogHelper.ChangePasswordError(e);
                // Any other exception produces a bare 500 with no DPErrorId header.
                return new PnaErrorResult();
            }
        }

        /// <summary>
        /// Create a result that represents the string content
        /// </summary>
        /// <param name="content">string content</param>
        /// <param name="contentType">mime type of result</param>
        /// <returns>Pre serialized string result</returns>
        private ActionResult PnaContent(string content, string contentType = "text/xml")
        {
            // The content is already serialized XML and is written as is. UTF-8 matches the
            // MarshallMessageUTF8 call that produced it.
            var result = new PreSerializedXmlActionResult(content);
            result.ContentType = contentType;
            result.ContentEncoding = Encoding.UTF8;
            return result;
        }
    }
}
