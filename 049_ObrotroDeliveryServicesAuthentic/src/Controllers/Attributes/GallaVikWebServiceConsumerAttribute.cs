using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using System;
using System.Net;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes
{
    /// <summary>
    /// A filter attribute for controller actions that will decorate the
    /// controller with services to call out to Access Gateway web services
    /// managing GallaVik interactions.  If no provider is configured,
    /// a <see cref="HttpStatusActionResult"/> with an internal server error status
    /// will be used to indicate server (i.e. plugin) configuration error.  If no
    /// trusted gateway is found for the request, a
    /// <see cref="GallaVikForbiddenActionResult"/> is used.  By convention, this
    /// attribute will be accompanied on the controller or action by a 
    /// <see cref="GallaVikAuthorizationHeaderAttribute"/>.
    /// See the member <see cref="OnActionExecuting"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class GallaVikWebServiceConsumerAttribute : ActionFilterAttribute
    {
        public GallaVikWebServiceConsumerAttribute()
        {
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var consumer = filterContext.Controller as IGallaVikWebServiceConsumer;
            if (consumer == null)
            {
                TraceHelper.Tracer.WriteError("Misconfigured controller, not IGallaVikWebServiceConsumer: {0}", filterContext.Controller.GetType().Name);
                EndSession(filterContext.HttpContext.Session);
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);

                return;
            }

            if (consumer.Provider == null)
            {
                TraceHelper.Tracer.WriteError("Misconfigured controller, no IGallaVikProvider found: {0}", filterContext.Controller.GetType().Name);
                EndSession(filterContext.HttpContext.Session);
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);

                return;
            }

            TraceHelper.Tracer.WriteInformation("GallaVikAuthenticatorConsumer: Creating Web Service for gateway");
            // A null result means no trusted gateway matched the request; it is reported as
            // Forbidden rather than as a server error.
            IGallaVikWebService service = consumer.Provider.CreateInstance(filterContext.HttpContext.Request);

            if (service == null)
            {
                TraceHelper.Tracer.WriteError("No WebService created as a trusted gateway could not be found");
                EndSession(filterContext.HttpContext.Session);
                filterContext.Result = new GallaVikForbiddenActionResult(GallaVikForbiddenActionResult.GatewayNotFound);

                return;
            }

            consumer.GallaVikWebService = service;
        }

        /// <summary>
        /// Every failure path here clears and abandons the session before the result is set,
        /// matching the header attribute's refusals.
        /// </summary>
        private static void EndSession(HttpSessionStateBase session)
        {
            if (session != null) // null in unit tests
            {
                session.Clear();
                session.Abandon();
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as GallaVikWebServiceConsumerAttribute;
            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Only Order takes part in Equals, so the hash uses only Order.
            return Order.GetHashCode();
        }
    }
}
