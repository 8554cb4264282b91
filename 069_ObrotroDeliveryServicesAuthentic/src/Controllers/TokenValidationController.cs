/*
 * Serves a GET endpoint that returns the caller's claims as pre-serialized XML, after an injected
 * token validation service filters them. The action passes the base controller's ClaimsPrincipal
 * to the service's FilterClaims and writes the result's Xml with a fixed claims-identity content
 * type. A missing service or a null filtered principal gives HTTP 500 instead. The service sits in
 * a public property from ITokenValidationServiceConsumer, so it must be assigned before the action
 * runs.
 */
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
using Obrotro.DeliveryServices.Authentication.Services.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.Services.Controllers.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.ObneZo;


namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    /// <summary>
    /// Duration 0 with NoStore turns off output caching and marks the response no-store, because
    /// its body is the claims of one caller.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [SessionStateNotRequired]
    [TempDataProviderFactoryServiceName(TempDataProviderFactoryServiceName)]
    public class TokenValidationController : BaseMvcController, ITokenValidationServiceConsumer, IRequestContentTypeHolder
    {
        private readonly Tracer Tracer;

        public TokenValidationController()
        {
            Tracer = AuthTracer.Tracer;
        }
        
        #region Properties

        /// <summary>
        /// The injected token validation service which will validate and filter the claims of the user.
        /// </summary>
        public ITokenValidationService TokenValidationService { get; set; }

        public string RequestContentType { get; set; }

        #endregion

        #region Constants

        /// <summary>
        /// This is const because the class-level attribute takes it as an argument, and attribute
        /// arguments must be compile-time constants.
        /// </summary>
        public const string TempDataProviderFactoryServiceName = "dummyTempDataProviderFactory";

        #endregion
        
        /// <summary>
        /// The Order values set the sequence of these filters: token validation service first, then
        /// the claims check, then the exception handler.
        /// </summary>
        [TokenValidationService(Order = 1)]
        [ClaimsAuthRequired(new string[] {}, Order = 2)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.claimsidentity+xml" }, Order = 3)]
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 4)]
        public ActionResult TokenValidation()
        {
            Tracer.WriteVerbose("[AuthServiceController.TokenValidation]");

            if (TokenValidationService == null)
            {
                Tracer.WriteError("[AuthServiceController.TokenValidation] No Token Validation Service found.");
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            var filteredPrincipal = TokenValidationService.FilterClaims(ClaimsPrincipal);

            if (filteredPrincipal == null)
            {
                Tracer.WriteError("[AuthServiceController.TokenValidation] Failed to create filtered Principal.");
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            return new PreSerializedXmlActionResult()
            {
                Content = filteredPrincipal.Xml,
                ContentType = "application/vnd.obrotro.claimsidentity+xml",
            };
        }
    }
}
