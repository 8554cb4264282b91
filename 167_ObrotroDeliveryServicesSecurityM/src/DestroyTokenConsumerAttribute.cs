/*
 * Action filter that, before a controller action runs, reads a destroy-token message from the
 * request body and hands it to the controller through IDestroyTokenConsumer. The controller type
 * is checked first. The content type must then equal the vendor XML type exactly, and only then is
 * DestroyToken.Read applied to the input stream. Any failure sets filterContext.Result to an HTTP
 * status result, which in ASP.NET MVC stops the action from running, and base.OnActionExecuting is
 * still reached on every path.
 */
using System;
using System.Net;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    using Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers;

    /// <summary>
    /// At most one instance per action method, and overriding methods do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class DestroyTokenConsumerAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var destroyTokenConsumer = filterContext.Controller as IDestroyTokenConsumer;
            // A controller without the interface is a setup error, so it gets 500 rather than 400.
            if (destroyTokenConsumer == null)
            {
                MessageAttributeTracer.Tracer.WriteError("[DestroyTokenConsumerAttribute] Misconfigured controller");
                MessageAttributeLogger.ControllerWrongType(filterContext.Controller, typeof(IDestroyTokenConsumer));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
            else
            {
                var httpRequestBase = filterContext.HttpContext.Request;
                string contentType = httpRequestBase.ContentType;
                // The comparison is ordinal over the whole string, so a null header, different
                // casing or appended parameters such as "; charset=utf-8" all fall to the 400
                // branch.
                if ("application/vnd.obrotro.destroytoken+xml".Equals(contentType, StringComparison.Ordinal))
                {
                    MessageAttributeTracer.Tracer.WriteInformation("DestroyTokenConsumer: reading destroy token message from post");
                    try
                    {
                        destroyTokenConsumer.DestroyToken = DestroyToken.Read(httpRequestBase.InputStream);
                    }
                    catch (Exceptions.DestroyTokenException exception)
                    {
                        MessageAttributeTracer.Tracer.WriteWarning("DestroyTokenConsumer: unable to read destroy token message from post\n" + exception.StackTrace);
                        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                    }

                    // do not destroy the token at this point as the post must be processed first
                }
                else
                {
                    MessageAttributeTracer.Tracer.WriteWarning("DestroyTokenConsumer: Bad content type: " + contentType);
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                }
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
