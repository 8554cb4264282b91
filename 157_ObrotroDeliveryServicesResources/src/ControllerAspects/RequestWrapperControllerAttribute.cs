namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System;
    using System.Net;

    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.CoreUtilities;

    using System.Web.Mvc;

    /// <summary>
    /// Attribute to set up a request wrapper on the controller.
    /// </summary>
    public class RequestWrapperControllerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Request wrapper factory
        /// </summary>
        private readonly IRequestWrapperFactory requestWrapperFactory;

        /// <summary>
        /// Used to trace
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestWrapperControllerAttribute"/> class.
        /// </summary>
        public RequestWrapperControllerAttribute()
        {
            // The factory is resolved when the attribute is built, not per request, so its
            // registration must exist before filters are created.
            this.requestWrapperFactory = ServiceLocation.GetInstance<IRequestWrapperFactory>();
        }

        /// <summary>
        /// Before the controller has something done, add the claims principal to the controller
        /// property (this allows us to write just a base class)
        /// </summary>
        /// <param name="filterContext">context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var requestWrapperConsumer = filterContext.Controller as IRequestWrapperConsumer;

            // Each check below sets a 500 result and returns before the base call. Setting Result
            // stops the action from running.
            if (requestWrapperConsumer == null)
            {
                Tracer.WriteError("Controller missing or does not implement IRequestWrapperConsumer");
                MarkAsApplicationError(filterContext);
                return;
            }

            var obneZoConsumer = filterContext.Controller as IObneZoConsumer;

            if (obneZoConsumer == null)
            {
                Tracer.WriteError("Controller missing or does not implement IObneZoConsumer");
                MarkAsApplicationError(filterContext);
                return;
            }

            // The claims principal must already be set on the controller, so the filter that sets
            // it has to run before this one.
            var claimsPrincipal = obneZoConsumer.ClaimsPrincipal;
            if (claimsPrincipal == null)
            {
                Tracer.WriteError("No claims principal set for controller");
                MarkAsApplicationError(filterContext);
                return;
            }

            // A wrapper is still created and assigned when there is no request; only the client
            // address is then left unset.
            IRequestWrapper requestWrapper = requestWrapperFactory.Create(claimsPrincipal);
            
            if (filterContext.HttpContext != null && filterContext.HttpContext.Request != null)
            {
                // GetClientAddress decides which address counts as the client's, and that value is
                // passed on as the detected address.
                string detectedClientAddress = filterContext.HttpContext.Request.GetClientAddress();

                Tracer.WriteInformation("Detected client address: {0}", detectedClientAddress);
                
                requestWrapper.SetDetectedClientAddress(detectedClientAddress);
            }
            else
            {
                Tracer.WriteWarning("No request found unable to detect client address");
            }
            
            // The wrapper is assigned only when all the checks above pass, so the controller never
            // receives one that is half set up.
            requestWrapperConsumer.RequestWrapper = requestWrapper;
            
            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// Marks the filter context as an application error.  At the moment this just 500's.
        /// </summary>
        /// <param name="filterContext">The context to mark as error.</param>
        private static void MarkAsApplicationError(ActionExecutingContext filterContext)
        {
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        }
    }
}
