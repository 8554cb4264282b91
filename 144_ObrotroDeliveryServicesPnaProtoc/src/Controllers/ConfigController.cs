/*
 * Serves two MVC actions that both answer 404 instead of throwing when their input is unavailable.
 * Config takes the XML config URL from the PnaRedirectSection that the service locator resolves
 * and redirects the client to it. PnAgentDtd returns the DTD file from App_Data. Failures are
 * written to the component's tracer.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Controllers
{
    using System.IO;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration;
    using Obrotro.DeliveryServices.ServiceLocator;

    public class ConfigController : Controller
    {
        public ActionResult Config()
        {
            PnaRedirectSection pnaRedirectConfiguration = ServiceLocation.GetInstance<PnaRedirectSection>();
            string xmlConfigUrl = pnaRedirectConfiguration.XmlConfigUrl;

            // An unset or empty URL is traced as an error and answered with 404 instead of a
            // redirect to an empty location.
            if (string.IsNullOrEmpty(xmlConfigUrl))
            {
                TracerHelper.Tracer.WriteError("Missing or empty redirect config.xml url");
                
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            return this.Redirect(xmlConfigUrl);
        }

        public ActionResult PnAgentDtd()
        {
            try
            {
                // An IOException thrown here is traced and mapped to 404, while other exception
                // types propagate.
                return this.File(this.Server.MapPath("~/App_Data/PNAgent.dtd"), "application/xml-dtd; charset=UTF-8");
            }
            catch (IOException ex)
            {
                TracerHelper.Tracer.WriteError("Error returning dtd content: {0}", ex);

                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
        }
    }
}
