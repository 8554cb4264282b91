/*
 * Authorization-stage filter that loads the per-request DaSessionState from the HTTP context and
 * assigns it to the controller, so actions can use it.
 */
using System;
using System.Web.Mvc;

using Obrotro.DesktopAppliance.Models;

namespace Obrotro.DesktopAppliance.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DaSessionStateConsumerAttribute : FilterAttribute, IAuthorizationFilter
    {
        public virtual void OnAuthorization(AuthorizationContext filterContext)
        {
            var dsConsumer = filterContext.Controller as IDaSessionStateConsumer;
            // Controllers that don't implement IDaSessionStateConsumer are rejected with an
            // exception rather than skipped.
            if (dsConsumer == null)
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set DaSessionState in incorrectly interfaced controller");

            var state = DaSessionState.GetDaSessionState(filterContext.HttpContext);
            dsConsumer.DaSessionState = state;
        }
    }
}
