namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using com.obrotro.wing.core;

    using System.Web.Mvc;

    /// <summary>
    /// Attribute which determines what gateway a request came from (or no gateway) and
    /// stores it in an implementation of IGatewayStateHolder which must be obtainable as a requirement
    /// (Error Situation if not)
    /// </summary>
    public class GatewayFilterAttribute : BaseControllerFilterAttribute
    {
        /// <summary>
        /// Constructor which sets up the action filter.
        /// </summary>
        public GatewayFilterAttribute()
            : base(TraceHelper.Tracer)
        {
        }

        /// <summary>
        /// Override of the OnActionExecuting.  Given the request and controller, this method
        /// determines the best fit result for the gateway state holds the result in the controller.
        /// </summary>
        /// <param name="filterContext">The context for this filter (see BaseControllerFilterAttribute)</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Gateway support is optional. When no handler is registered, gateway headers are
            // ignored and the controller is told there is no gateway.
            var gatewayHandler = ServiceLocation.GetInstanceOrDefault<GatewayRequestHandler>();
            if (gatewayHandler == null)
            {
                TraceHelper.Tracer.WriteVerbose("No gateway configuration, ignoring gateway headers");

                // The controller must implement IGatewayStateHolder either way;
                // GetControllerRequiredAs is expected to fail otherwise.
                var defaultController = this.GetControllerRequiredAs<IGatewayStateHolder>(filterContext);
                defaultController.GatewayState = null;
            }
            else
            {
                GatewayState gatewayState;
                // The strict token check is never skipped here, so a request whose gateway
                // disagrees with the sign-in token fails.
                bool result = gatewayHandler.TryGetGatewayStateFromRequest(filterContext.HttpContext, filterContext.Controller as IObneZoConsumer, false, out gatewayState);
                if (!result)
                {
                    // A false result means a bad configuration or a request and token that
                    // disagree. Throwing stops the action before it runs with a wrong gateway
                    // state.
                    throw new Obrotro.DeliveryServices.Security.Claims.Specializations.GatewayClaimsInconsistentException();
                }

                var controller = this.GetControllerRequiredAs<IGatewayStateHolder>(filterContext);
                // A null state here means the request came without a gateway.
                controller.GatewayState = gatewayState;
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
