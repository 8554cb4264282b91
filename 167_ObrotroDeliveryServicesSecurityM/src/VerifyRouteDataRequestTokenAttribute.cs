/*
 * Action filter that checks a request token, already placed on the controller by an earlier
 * filter, against the token service selected from the route data. It fetches the ITokenManager
 * from the service locator and asks RouteDataTokenManagerUtilities for the service matching this
 * route. It then requires the token's ServiceId to be among that service's relying parties. Every
 * failure clears and abandons the session before setting a status result, so stored request-token
 * state does not outlive a rejected request. On success no result is set and the action runs.
 */
using System;
using System.Net;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    using Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class VerifyRouteDataRequestTokenAttribute : ActionFilterAttribute
    {
        private static readonly Tracer tracer = MessageAttributeTracer.Tracer;

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var requestTokenConsumer = filterContext.Controller as IRequestTokenConsumer;
            if (requestTokenConsumer == null)
            {
                filterContext.HttpContext.Session.Clear();
                filterContext.HttpContext.Session.Abandon();
                tracer.WriteError("[VerifyRouteDataRequestTokenAttribute] Misconfigured controller");
                MessageAttributeLogger.ControllerWrongType(filterContext.Controller, typeof(IRequestTokenConsumer));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            var requestToken = requestTokenConsumer.RequestToken;
            // RequestToken has to be set by a filter that runs earlier, such as
            // RequestTokenConsumerAttribute, so this filter's Order must place it after that one.
            if (requestToken == null)
            {
                filterContext.HttpContext.Session.Clear();
                filterContext.HttpContext.Session.Abandon();
                tracer.WriteError("VerifyRouteDataRequestTokenAttribute: request token is null");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            // A null here is treated as an unregistered token manager and logged as
            // TokenManagerNotFound.
            var tokenManager = ServiceLocation.GetInstanceOrDefault<ITokenManager>();
            if (tokenManager == null)
            {
                filterContext.HttpContext.Session.Clear();
                filterContext.HttpContext.Session.Abandon();
                MessageAttributeLogger.TokenManagerNotFound();
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            var tokenService = RouteDataTokenManagerUtilities.GetTokenManagerService(tokenManager, filterContext.RouteData);
            // A route that matches no token service is logged with the same TokenManagerNotFound
            // message as a missing manager.
            if (tokenService == null)
            {
                filterContext.HttpContext.Session.Clear();
                filterContext.HttpContext.Session.Abandon();
                MessageAttributeLogger.TokenManagerNotFound();
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            // A null relying-party map counts as not containing the ServiceId.
            if (tokenService.RelyingParties == null || !tokenService.RelyingParties.ContainsKey(requestToken.ServiceId))
            {
                filterContext.HttpContext.Session.Clear();
                filterContext.HttpContext.Session.Abandon();
                tracer.WriteError("VerifyRouteDataRequestTokenAttribute: RequestToken serviceId not in relying parties: {0}\n", requestToken.ServiceId);
                // This is an exact ordinal match on the raw header, unlike
                // RequestTokenConsumerAttribute, which ignores parameters after ';'. With ";
                // charset=utf-8" appended, this branch is not taken and the result is 500.
                if ("application/vnd.obrotro.requesttoken+xml".Equals(filterContext.HttpContext.Request.ContentType, System.StringComparison.Ordinal))
                {
                    // this request relates to a request token, it may be invalid (oAuth), it may expire or it may be 
                    // an error when migrating a distribution server
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                }
                else
                {
                    // this is not a request token, it could be a request from a plug-in subscriber
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
                
                return;
            }
        }
        
        /// <summary>
        /// Any two instances with the same Order are equal, and GetHashCode hashes only Order to
        /// agree with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VerifyRouteDataRequestTokenAttribute;
            if (other == null)
            {
                return false;
            }

            if (this.Order != other.Order)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return Order.GetHashCode();
        }
    }
}
