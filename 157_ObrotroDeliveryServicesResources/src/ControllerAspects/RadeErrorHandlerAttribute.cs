namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Action Filter attribute that will return a error 500 if an error is received from the action
    /// </summary>
    public class RadeErrorHandlerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Used to trace
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The method run which will handle the error response
        /// </summary>
        /// <param name="filterContext">The context that the 500 will be run on</param>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Only failures in the action are handled. A thrown exception becomes the bare 500
            // error reply.
            if (filterContext.Exception != null)
            {
                Tracer.WriteInformation("Rade Action threw exception: {0}", filterContext.Exception);

                // ExceptionHandled is set, so the exception does not propagate further through
                // the MVC pipeline.
                filterContext.Result = new RadeErrorResult();
                filterContext.ExceptionHandled = true;
            }
        }
    }
}
