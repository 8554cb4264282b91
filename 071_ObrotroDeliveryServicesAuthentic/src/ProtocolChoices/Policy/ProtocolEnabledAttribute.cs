/*
 * MVC action filter that lets an action run only when its named protocol is enabled. Before the
 * action executes, it checks ProtocolName, resolves IProtocolChoicesManager from the service
 * locator and asks whether the protocol is enabled. An enabled protocol returns with no result
 * set, so the action proceeds. A disabled one sets a 403 result, a missing name sets 500 and a
 * missing manager throws.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Properties;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// At most one instance per method, so each action checks exactly one protocol.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ProtocolEnabledAttribute : ActionFilterAttribute
    {
        private readonly Tracer Tracer = AuthTracer.Tracer;

        public string ProtocolName { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // A missing name ends the request with 500 instead of throwing, and the action is
            // skipped.
            if (String.IsNullOrEmpty(ProtocolName))
            {
                Tracer.WriteError("[ProtocolEnabledAttribute] The Protocol name has not been set.");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            var protocolManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();

            if (protocolManager == null)
            {
                Tracer.WriteError("The Protocol manager was not found by the Service Locator.");
                // Unlike a missing name, a missing manager throws, so the failure goes through MVC
                // exception handling.
                throw new ConfigurationErrorsException(Resources.ProtocolManagerNotFoundFormat);
            }

            if (protocolManager.IsProtocolEnabled(ProtocolName))
            {
                return;
            }

            Tracer.WriteInformation(String.Format("[ProtocolEnabledAttribute] The protocol: {0} is not enabled, return Http 403 Forbidden.", ProtocolName));
            // Setting Result here stops the action from executing.
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        }
    }
}
