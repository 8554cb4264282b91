using System.Linq;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Lets the action run only when the logon method the PNA section configures is one of the
    /// given ones; otherwise the action answers 404, as a logon method the site does not offer.
    /// Without a section the method is prompt, as for the logic itself.
    /// </summary>
    public class CompatibleLogonMethodsAttribute : BaseControllerFilterAttribute
    {
        private readonly LogonMethodValue[] logonMethods;

        public CompatibleLogonMethodsAttribute(params LogonMethodValue[] logonMethods)
            : base(TraceHelper.Tracer)
        {
            this.logonMethods = logonMethods;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            PnaResourcesSection configuration = ServiceLocation.GetInstanceOrDefault<PnaResourcesSection>();
            LogonMethodValue logonMethod = configuration == null ? LogonMethodValue.prompt : configuration.LogonMethod;

            if (!this.logonMethods.Contains(logonMethod))
            {
                TraceHelper.Tracer.WriteWarning("CompatibleLogonMethods: logon method {0} is not offered by this controller", logonMethod);
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
