/*
 * Writes a fixed XML login page with success and multiDesktop both false. The status is 200 and
 * any buffered content is cleared first, so the failure is reported in the body, not the status
 * code.
 */
using System.Web.Mvc;


namespace Obrotro.DesktopAppliance.Helpers
{
    public class DesktopApplianceChallenge : ActionResult
    {
        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;

            response.StatusCode = 200;
            response.ClearContent();
            response.ContentType = "application/xml";
            response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            response.Write("<data pageid=\"login\">\n");
            response.Write("  <login success=\"false\"\n");
            response.Write("    multiDesktop=\"false\"\n");
            response.Write("  />\n");
            response.Write("</data>\n");
        }
    }
}
