/*
 * Action filter that reads a refresh-token message from the request body into a controller
 * implementing IRefreshTokenConsumer before the action runs. A controller without the interface
 * gets 500. A content type other than the exact vendor XML type, or a body that RefreshToken.Read
 * rejects with RefreshTokenException, gets 400. Setting filterContext.Result is what blocks the
 * action, and base.OnActionExecuting is reached on every path.
 */
using System;
using System.Net;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    using Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers;

    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class RefreshTokenConsumerAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var refreshTokenConsumer = filterContext.Controller as IRefreshTokenConsumer;
            if (refreshTokenConsumer == null)
            {
                MessageAttributeTracer.Tracer.WriteError("[RefreshTokenConsumerAttribute] Misconfigured controller");
                MessageAttributeLogger.ControllerWrongType(filterContext.Controller, typeof(IRefreshTokenConsumer));
                // The status is 500 because the fault lies in the controller setup, not in the
                // request.
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
            else
            {
                var httpRequestBase = filterContext.HttpContext.Request;
                string contentType = httpRequestBase.ContentType;
                // The comparison is exact and ordinal, so a null header, other casing or appended
                // parameters such as "; charset=utf-8" are all rejected.
                if ("application/vnd.obrotro.refreshtoken+xml".Equals(contentType, StringComparison.Ordinal))
                {
                    MessageAttributeTracer.Tracer.WriteInformation("RefreshTokenConsumer: reading refresh token message from post");
                    try
                    {
                        // Only RefreshTokenException is turned into 400; any other exception from
                        // Read propagates out of the filter.
                        refreshTokenConsumer.RefreshToken = RefreshToken.Read(httpRequestBase.InputStream);
                    }
                    catch (Exceptions.RefreshTokenException exception)
                    {
                        MessageAttributeTracer.Tracer.WriteWarning("RefreshTokenConsumer: unable to read refresh token message from post\n" + exception.StackTrace);
                        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                    }
                }
                else
                {
                    MessageAttributeTracer.Tracer.WriteWarning("RefreshTokenConsumer: Bad content type: " + contentType);
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                }
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
