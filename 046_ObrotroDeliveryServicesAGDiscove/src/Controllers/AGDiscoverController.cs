/*
 * Serves the configured discovery URL to GET requests as a plain-text body. It reads the URL from
 * the container-built settings on every request.
 */
using System.Net;
using System.Web.Mvc;
using System.Text;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;

namespace Obrotro.DeliveryServices.AGDiscover.Web.Controllers
{
	public class AGDiscoverController : Controller
	{
        /// <summary>
        /// Passing false leaves out the byte order mark, so the body starts with the URL's own
        /// characters.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);

        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 1)]
		public ActionResult Discover()
		{
            var discoveryConfiguration = ServiceLocation.GetInstance<AGDiscoverConfiguration>();
            string discover = discoveryConfiguration.DiscoverUrl;
            // A null URL gives a 404 response rather than an empty body.
            if (discover == null)
            {
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
            return new ContentResult
            {
                Content = discover,
                ContentType = "text/plain",
                ContentEncoding = encoding
            };
		}
	}
}
