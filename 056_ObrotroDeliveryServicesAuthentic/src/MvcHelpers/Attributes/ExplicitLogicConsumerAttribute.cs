/*
 * Action filter that supplies the controller's ExplicitLogic before the action runs. By default it
 * builds a fresh IExplicit from the ExplicitFactory in the service locator. With FromSession set
 * it reads the instance from session under ExplicitLogicSessionKey, which carries per-instance
 * state such as an expired user across requests; the filter only reads that key and never writes
 * it. On a misconfigured controller, a missing factory or a missing session entry, EndSession sets
 * a status result and discards the session.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes
{
    /// <summary>
    ///      ActionFilter requiring that the controller supports IExplicitLogicConsumer and
    ///      has an IExplicit object either in session or in the factory. Will reject
    ///      the request should neither of these cases be true. When the IExplicit value
    ///      is taken from the factory, set the session value for future use..
    /// </summary>

    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    [Localizable(false)]
    public class ExplicitLogicConsumerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Session key under which an IExplicit instance is looked up when FromSession is set.
        /// </summary>
        public static readonly String ExplicitLogicSessionKey = "ObneZo:ExplicitLogic";
        
        public ExplicitLogicConsumerAttribute()
        {
            FromSession = false;
        }

        public bool FromSession { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification = "ActionExecutingContext isn't null as ASP.NET is the caller")]
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var controller = filterContext.Controller as IExplicitLogicConsumer;
            if (controller == null)
            {
                TraceHelper.Tracer.WriteError("Misconfigured controller, not IExplicitLogicConsumer: {0}", new object[]{filterContext.Controller.GetType().Name});
                // Setting filterContext.Result stops MVC from running the action; the base call at
                // the end still runs.
                EndSession(filterContext,System.Net.HttpStatusCode.InternalServerError,"Controller does not implement IExplicitLogicConsumer");
            }
            else
            {
                IExplicit authentication = null;
                if (FromSession)
                {
                    TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: from session");
                    var session = filterContext.HttpContext.Session;
                    if (session != null)
                    {
                        authentication = session[ExplicitLogicSessionKey] as IExplicit;
                    }

                    // A null session, a missing entry or an entry that is not an IExplicit all end
                    // in BadRequest.
                    if (authentication == null)
                    {
                        TraceHelper.Tracer.WriteError("ExplicitLogicConsumer: no logic found");
                        EndSession(filterContext, System.Net.HttpStatusCode.BadRequest, "ExplicitLogicConsumer: no logic found");
                    }
                }
                else
                {
                    TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: from route data");
                    var factory = ServiceLocation.GetInstanceOrDefault<ExplicitFactory>();
                    if (factory == null)
                    {
                        TraceHelper.Tracer.WriteError("ExplicitLogicConsumer: no provider found");
                        EndSession(filterContext,System.Net.HttpStatusCode.InternalServerError, "Missing ExplicitFactory");
                    }
                    else
                    {
                        TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: creating");
                        authentication = factory.CreateInstance();
                    }
                }

                TraceHelper.Tracer.WriteInformation("ExplicitLogicConsumer: setting on controller");
                // Also reached after EndSession in the session and factory branches, so
                // ExplicitLogic can be set to null; the Result already set keeps the action from
                // running.
                controller.ExplicitLogic = authentication;
            }
            
            base.OnActionExecuting(filterContext);
        }

        private static void EndSession(ActionExecutingContext filterContext, System.Net.HttpStatusCode status, string message)
        {
            // The message overload is used only for a non-empty message.
            filterContext.Result = string.IsNullOrEmpty(message) ? new HttpStatusActionResult(status) : new HttpStatusActionResult(status, message);

            var session = filterContext.HttpContext.Session;
            if (session != null)
            {
                // Clear drops the data at once and Abandon ends the session when the request
                // completes.
                session.Clear();
                session.Abandon();
            }
        }

        #region Overrides

        /// <summary>
        /// Two instances are equal when they have the same Order and FromSession.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ExplicitLogicConsumerAttribute;

            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            if (FromSession != other.FromSession)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Built from the same two values as Equals, so equal attributes hash alike.
            // FromSession is shifted to bit 8: with Order 0, true gives 256 and false gives 0.
            return Order.GetHashCode() ^
                   (FromSession.GetHashCode() << 8);
        }

        #endregion
    }
}
