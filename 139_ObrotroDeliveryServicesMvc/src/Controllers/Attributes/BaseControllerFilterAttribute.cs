/*
 * Base for action filters that need the controller as a particular interface. GetControllerAs logs
 * and yields null when the controller is missing or of another type, and GetControllerRequiredAs
 * turns that null into a ControllerActionException carrying a 500 result.
 */
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    public abstract class BaseControllerFilterAttribute : ActionFilterAttribute
    {
        protected Tracer Tracer { get; private set; }

        /// <summary>
        /// Derived filters pick the tracer that receives the lookup errors.
        /// </summary>
        protected BaseControllerFilterAttribute(Tracer tracer)
        {
            Tracer = tracer;
        }

        protected T GetControllerAs<T>(ControllerContext filterContext)
            where T : class
        {
            var controller = filterContext.Controller;
            if (controller == null)
            {
                Tracer.WriteError("[{0}] Controller was <null>", GetType().Name);
                return default(T);
            }

            var result = controller as T;
            // The error names the filter's own runtime type, the controller's type and the wanted
            // interface.
            if (result == null)
            {
                Tracer.WriteError("[{0}] The specified Controller: {1} does not implement {2}",
                    GetType().Name, filterContext.Controller.GetType().FullName, typeof(T).FullName);
            }

            return result;
        }

        protected T GetControllerRequiredAs<T>(ActionExecutingContext filterContext)
            where T : class
        {
            var controller = GetControllerAs<T>(filterContext);
            if (controller == null)
            {
                // Callers of this method never get null back: they get either a usable controller
                // or this exception.
                throw new ControllerActionException(new HttpStatusActionResult(HttpStatusCode.InternalServerError));
            }

            return controller;
        }
    }
}
