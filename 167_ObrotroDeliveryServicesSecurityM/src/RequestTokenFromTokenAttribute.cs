/*
 * Action filter that builds a new RequestToken from the authentication token already held by a
 * controller implementing IObneZoConsumer, and gives it to the same controller through
 * IRequestTokenConsumer. The controller must implement both interfaces and must have been
 * authenticated earlier in the pipeline; otherwise the result is 500. The new token is also
 * written to session under SessionKey with no UseSession switch. A RequestTokenConsumerAttribute
 * that uses the session with the same key can therefore recover it on a later request.
 */
using System.Net;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers;
    using System;

    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class RequestTokenFromTokenAttribute : ActionFilterAttribute
    {
        private string sessionKey;

        public RequestTokenFromTokenAttribute()
        {
            // The default is the same key as RequestTokenConsumerAttribute's, so the two filters
            // share the session entry.
            SessionKey = RequestTokenConsumerAttribute.DefaultSessionKey;
        }

        public string SessionKey
        {
            get
            {
                return sessionKey;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                sessionKey = value;
            }
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var requestTokenConsumer = filterContext.Controller as IRequestTokenConsumer;
            var authConsumer = filterContext.Controller as IObneZoConsumer;
            // Each missing interface is logged separately, so a controller missing both produces
            // two log entries before the single 500.
            if (requestTokenConsumer == null || authConsumer == null)
            {
                if (requestTokenConsumer == null)
                {
                    MessageAttributeTracer.Tracer.WriteError("[RequestTokenFromTokenAttribute] Misconfigured controller: IRequestTokenConsumer not implemented");
                    MessageAttributeLogger.ControllerWrongType(filterContext.Controller, typeof(IRequestTokenConsumer));
                }

                if (authConsumer == null)
                {
                    MessageAttributeTracer.Tracer.WriteError("[RequestTokenFromTokenAttribute] Misconfigured controller: IObneZoConsumer not implemented");
                    MessageAttributeLogger.ControllerWrongType(filterContext.Controller, typeof(IObneZoConsumer));
                }

                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                // Early returns call base.OnActionExecuting themselves, because the final call at
                // the end of the method is skipped on these paths.
                base.OnActionExecuting(filterContext);
                return;
            }

            var token = authConsumer.AuthenticationToken;
            if (token == null)
            {
                MessageAttributeTracer.Tracer.WriteError("[RequestTokenFromTokenAttribute] Misconfigured controller, authentication must occur first");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                base.OnActionExecuting(filterContext);
                return;
            }

            var newRequestTokenConsumer = requestTokenConsumer;
            var newRequestToken = new RequestToken();
            newRequestToken.ServiceId = token.RelyingParty.Id;
            newRequestToken.ServiceUrl = token.ServiceUrl;
            newRequestToken.RequestTokenTemplate = token.RequiredTokenTemplate;
            // Lifetime is the span from Start to Expiry in string form; for DateTime values ninety
            // minutes apart this is "01:30:00".
            newRequestToken.RequestedLifetime = (token.Expiry - token.Start).ToString();
            newRequestTokenConsumer.RequestToken = newRequestToken;

            // Without session state, the token lives only on the controller for this request.
            if (filterContext.HttpContext.Session != null)
            {
                // Ensure the RequestToken is available for retrieval, this can occur when authentication occurs after 
                // distribution and the original request token was based on cookies rather than the one retrieved from STA
                filterContext.HttpContext.Session[SessionKey] = requestTokenConsumer.RequestToken;
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
