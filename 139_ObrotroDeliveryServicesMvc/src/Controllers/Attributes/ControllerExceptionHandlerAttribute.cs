namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

    /// <summary>
    /// Controller Exception Filter
    /// 
    /// When a controller is exposed to the client, ASP.NET gives the opportunity to the developer to control
    /// the http response status code. This allows communication of a range of set of error conditions.
    /// 
    /// For example, there does not exist one http status code which would cater for all resource not 
    /// found scenarios. If the configured directory does not contain the desired files 404 would be sensible, 
    /// whereas when the inbuilt permissions check fails that a 403 would be more appropriate.
    /// 
    /// This attribute is intended to be applied on a per controller basis and performs the translation
    /// of exceptions (raised by the controller code) into http status codes.
    /// 
    /// </summary>
    public class ControllerExceptionHandlerAttribute : FilterAttribute, IExceptionFilter
    {
        /// <summary>
        /// Asp.net callback hook.
        /// 
        /// This method serves as the entry point for the filtering process.
        /// 
        /// </summary>
        /// <param name="filterContext">The current filter context.</param>
        public void OnException(ExceptionContext filterContext)
        {
            // An exception has already been handled, no further processing required
            if (filterContext.ExceptionHandled)
            {
                // A handler that ran earlier owns the result, so this filter must not overwrite
                // it.
                return;
            }

            // If the inner exception is a ControllerActionException, then nothing more to do, except to ensure that the
            // exception is considered as handled and to set the response result. 
            var controllerActionException = filterContext.Exception as ControllerActionException;

            // The exception carries the exact result the action wanted, so it is passed through as
            // is rather than mapped to a status.
            if (controllerActionException != null)
            {
                var errorResult = controllerActionException.ErrorResult;

                TraceHelper.Tracer.WriteVerbose(
                    "ControllerExceptionHandlerAttribute: Action threw ControllerActionException with result: {0}",
                    errorResult);

                filterContext.Result = errorResult;
                // Setting ExceptionHandled stops the framework from raising the exception further
                // and rendering its own error page.
                filterContext.ExceptionHandled = true;

                // Clearing drops any partial body the action wrote before it threw, so only the
                // error result reaches the client.
                filterContext.HttpContext.Response.Clear();

                return;
            }

            // If the inner exception is a TimeoutException, mark as Service Unavailable and log as warning.
            var timeOutException = filterContext.Exception as TimeoutException;

            // A timeout is reported as 503 so that clients can tell a transient overload apart
            // from a server fault.
            if (timeOutException != null)
            {
                // The result carries no reason, so exception details are not returned to the client.
                var errorResult = new HttpStatusActionResult(
                    HttpStatusCode.ServiceUnavailable);

                TraceHelper.Tracer.WriteWarning(
                    "ControllerExceptionHandlerAttribute: Action threw a TimeoutException, translating to Service Unavailable: {0}",
                    timeOutException);

                filterContext.Result = errorResult;
                filterContext.ExceptionHandled = true;

                filterContext.HttpContext.Response.Clear();

                return;
            }

            // Else, log the event and default to 500.
            TraceHelper.Tracer.WriteError("ControllerExceptionHandlerAttribute: Action threw unhandled exception: {0}", filterContext.Exception);

            // Route values supply the controller and action names for the log entry; a missing key
            // is logged as an empty string.
            var routeValues = filterContext.RouteData.Values;
            MvcHelpersLogger.UnhandledActionException(
                GetSafeStringValue(routeValues, "controller"),
                GetSafeStringValue(routeValues, "action"),
                filterContext.Exception);

            // Any other exception maps to a bare 500 with no reason, so exception details are not
            // returned to the client.
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            filterContext.ExceptionHandled = true;
            filterContext.HttpContext.Response.Clear();
        }

        /// <summary>
        /// Retrieves a string value for a specified key from a MVC routing dictionary.
        /// </summary>
        /// <param name="routeValues">The dictionary that contains the MVC routing.</param>
        /// <param name="key">The key to look up in the dictionary.</param>
        /// <returns>The string associated to the key. If the key was not found, string.Empty.</returns>
        private static string GetSafeStringValue(
            IDictionary<string, object> routeValues,
            string key)
        {
            var value = string.Empty;

            if (routeValues != null && key != null && routeValues.ContainsKey(key))
            {
                // A key that is present but holds null would throw here.
                value = routeValues[key].ToString();
            }

            return value;
        }
    }
}
