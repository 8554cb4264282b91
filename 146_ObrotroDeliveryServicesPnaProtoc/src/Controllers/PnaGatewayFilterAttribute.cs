/*
 * An action filter that records a request's gateway state on the controller before a Launch action
 * runs. If no GatewayRequestHandler is registered, the controller's state is set to null and the
 * request goes on. Otherwise the handler reads the state from the HTTP context, and if that fails
 * the action is replaced by a bad-credentials PNA error.
 */
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    public class PnaGatewayFilterAttribute : BaseControllerFilterAttribute
    {
        public PnaGatewayFilterAttribute()
            : base(TraceHelper.Tracer)
        {
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The controller is expected to implement IGatewayStateHolder, as
            // BasePnaResourcesController does.
            var gatewayStateHolder = filterContext.Controller as IGatewayStateHolder;
            var gatewayRequestHandler = ServiceLocation.GetInstanceOrDefault<GatewayRequestHandler>();

            if (gatewayRequestHandler == null)
            {
                TraceHelper.Tracer.WriteVerbose("No gateway configuration, ignoring gateway headers");
                gatewayStateHolder.GatewayState = null;
            }
            else
            {
                com.obrotro.wing.core.GatewayState gatewayState;

                if (gatewayRequestHandler.TryGetGatewayStateFromRequest(filterContext.HttpContext, null, true, out gatewayState))
                {
                    gatewayStateHolder.GatewayState = gatewayState;
                }
                else
                {
                    // Setting Result in OnActionExecuting makes MVC skip the action and return
                    // this result instead.
                    filterContext.Result = new PnaErrorResult {ErrorId = PnaErrorIds.CharlotteErrorBadCredentials};
                }
            }

            // The base hook runs on every path, including the failure above.
            base.OnActionExecuting(filterContext);
        }
    }
}
