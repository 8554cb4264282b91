namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// Attribute to explicitly indicate that no session state is required to process a controller action.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class SessionStateNotRequiredAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Called by the MVC framework after the action method executes.
        /// </summary>
        /// <param name="filterContext">An <see cref="System.Web.Mvc.ActionExecutedContext" /> object that encapsulates information about the executed action.</param>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Any of these may be null, for example when session state is disabled for the
            // handler.
            if (filterContext != null
                && filterContext.HttpContext != null
                && filterContext.HttpContext.Session != null)
            {
                try
                {
                    // Clear empties the data now; Abandon ends the session when the request
                    // completes.
                    filterContext.HttpContext.Session.Clear();
                    filterContext.HttpContext.Session.Abandon();
                }
                catch (Exception e)
                {
                    // A failure here is only traced, so an action that already ran still returns
                    // its result.
                    TraceHelper.Tracer.WriteError("Ending session state result in the following error: {0}", e);
                }
            }
        }
    }
}
