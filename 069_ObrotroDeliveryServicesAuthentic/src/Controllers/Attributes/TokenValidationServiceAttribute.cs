/*
 * Prepares a controller for a token validation service chosen per request. Before the action runs,
 * OnActionExecuting resolves the token validation manager, requires the controller to implement
 * both consumer interfaces, reads the service id from route values and looks it up in the manager.
 * On success it injects the validation service and that service's verifying token service into the
 * controller. On any failure it logs an error and sets filterContext.Result to an HTTP status
 * result, which in MVC stops the action from executing. The two static helpers do the interface
 * checks and return null instead of throwing.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Controllers.Attributes
{
    using System.Net;
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Controllers.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route.Configuration;

    /// <summary>
    /// This action filter attachment sets up the controller to handle the specified token validation service.
    /// </summary>
    public class TokenValidationServiceAttribute : ActionFilterAttribute
    {
        #region Const Fields

        /// <summary>
        /// Key to access the TokenValidationServiceId in mvc route data.
        /// </summary>
        private const string tokenValidationServiceIdKey = "tokenValidationServiceId";

        #endregion Const Fields

        /// <summary>
        /// Called by the MVC framework before the action method executes.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var tracer = AuthTracer.Tracer;

            // The manager is resolved on every call rather than held by the attribute; a null
            // resolution becomes a 500 response instead of an exception.
            var tokenValidationManager = ServiceLocation.GetInstanceOrDefault<ITokenValidationManager>();

            if (tokenValidationManager == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] Unable to locate the token validation manager");
                // Each failure branch sets Result and returns at once, so later steps never run
                // against a partly configured controller.
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: Token Validation Manager not found.");
                return;
            }

            // Both consumers are the controller itself, cast to two interfaces; both casts must
            // succeed before any route data is read.
            var tokenValidationServiceConsumer = GetTokenValidationServiceConsumer(filterContext);

            if (tokenValidationServiceConsumer == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The token validation service consumer interface was not found on the controller");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: ITokenValidationService consumer not found.");
                return;
            }

            var obneZoConsumer = GetAuthConsumer(filterContext);

            if (obneZoConsumer == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The ObneZo consumer interface was not found on the controller");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: ObneZo consumer not found.");
                return;
            }

            var routeData = filterContext.RouteData;

            // This guards the dictionary access below; a missing collection is reported as a
            // configuration error (500), like the other setup failures.
            if (routeData.Values == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The token validation service identifier has not been specified in the mvc data");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: Route values are missing.");
                return;
            }

            // The id is read from route values, not data tokens, under
            // tokenValidationServiceIdKey; a null and an empty string both fail the next check.
            var tokenValidationServiceId = routeData.Values.GetRouteDataObject<string>(tokenValidationServiceIdKey);

            if (string.IsNullOrEmpty(tokenValidationServiceId))
            {
                tracer.WriteError(string.Format("[TokenValidationServiceAttribute] Unable to find the Token Validation Service Id in Route data. Token Validation Service Id key was: {0}", tokenValidationServiceIdKey));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: Route Token Validation Service Id data token is missing.");
                return;
            }

            // An id that is present but unknown to the manager gives 404 rather than 500; this is
            // the only not-found outcome in this method.
            if (!tokenValidationManager.TokenValidationServices.ContainsKey(tokenValidationServiceId))
            {
                tracer.WriteError(string.Format("[TokenValidationServiceAttribute] The Token Validation manager does not contain the service: {0}", tokenValidationServiceId));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotFound, string.Format("ConfigurationError: Token Validation Service: {0} could not be found.", tokenValidationServiceId));
                return;
            }

            var tokenValidationService = tokenValidationManager.TokenValidationServices[tokenValidationServiceId];

            // Set up the controller so that it knows its token validation service and token service
            tokenValidationServiceConsumer.TokenValidationService = tokenValidationService;

            // The token service comes from the selected validation service, so on this path the
            // controller's token service matches the validation service chosen by the route.
            obneZoConsumer.TokenService = tokenValidationService.VerifyingTokenService;

            tracer.WriteInformation(string.Format("[TokenValidationServiceAttribute]: Token Validation Service: {0} and Verifying Token Service: {1} have been set.", tokenValidationServiceConsumer.TokenValidationService, obneZoConsumer.TokenService.Id));
        }

        /// <summary>
        /// Checks to see if the controller is a subclass of ObneZoConsumerController
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        /// <returns>The IObneZoConsumer; otherwise null</returns>
        static IObneZoConsumer GetAuthConsumer(ControllerContext filterContext)
        {
            var tracer = AuthTracer.Tracer;

            if (filterContext.Controller == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] Controller was <null>");
                return null;
            }

            // The method uses an is-check followed by a cast; a controller without the interface
            // has its full type name logged and yields null, so the caller produces the 500
            // result.
            if (!(filterContext.Controller is IObneZoConsumer))
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The specified Controller: {0} does not implement IObneZoConsumer", filterContext.Controller.GetType().FullName);
                return null;
            }

            return (IObneZoConsumer)filterContext.Controller;
        }

        /// <summary>
        /// Checks to see if the controller is a subclass of TokenValidationServiceConsumerController
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        /// <returns>The ITokenValidationServiceConsumer; otherwise null</returns>
        static ITokenValidationServiceConsumer GetTokenValidationServiceConsumer(ControllerContext filterContext)
        {
            var tracer = AuthTracer.Tracer;

            // This helper runs before GetAuthConsumer, so a null controller ends OnActionExecuting
            // at this first consumer check.
            if (filterContext.Controller == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] Controller was <null>");
                return null;
            }

            if (!(filterContext.Controller is ITokenValidationServiceConsumer))
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The specified Controller: {0} does not implement ITokenValidationServiceConsumer", filterContext.Controller.GetType().FullName);
                return null;
            }

            return (ITokenValidationServiceConsumer)filterContext.Controller;
        }
    }
}
