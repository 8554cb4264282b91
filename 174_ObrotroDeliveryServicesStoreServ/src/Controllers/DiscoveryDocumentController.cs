/*
 * Handles GET requests for the discovery document. It takes the DiscoveryConfiguration from the
 * service locator and answers 404 when no Discovery is set. Otherwise it serializes the Discovery
 * object as XML, with a content type picked from what the request accepts.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecord.Web.Controllers
{
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Utilities;
    using Obrotro.DeliveryServices.ServiceLocator;

    public class DiscoveryDocumentController : Controller
    {
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 1)]
        public ActionResult GetDiscoveryDocument()
        {
            //Get the configuration
            var configuration = ServiceLocation.GetInstance<DiscoveryConfiguration>();
            var discovery = configuration.Discovery;
            // The parser leaves Discovery null when the discovery config section is absent.
            if (discovery == null)
            {
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
            var contentTypeHelper = new ContentTypeHelper(HttpContext.Request);
            // The discovery MIME type is chosen only when the client lists it as acceptable. Every
            // other request gets the same XML labelled as a provisioning file.
            var contentType = contentTypeHelper.AcceptableContentTypes.Contains(MimeTypes.DiscoveryDocument) 
                ? MimeTypes.DiscoveryDocument 
                : MimeTypes.ProvisioningFile;
            return new XmlResult { ContentType = contentType, Data = discovery };
        }
    }
}
