namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Properties;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route;

    /// <summary>
    /// This MVC controller is responsible for the handling requests to the token issuing RTC service
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [TempDataProviderFactoryServiceName(TempDataProviderFactoryServiceName)]
    [SessionStateNotRequired]
    public class ProtocolsController : BaseMvcController
    {
        #region Protected/Private fields

        /// <summary>
        /// Const name of the is used to register and resolve the temp data provider to be used in this controller
        /// </summary>
        public const string TempDataProviderFactoryServiceName = "dummyTempDataProviderFactory";

        private readonly IProtocolChoicesManager ChoicesManager;

        /// <summary>
        /// Getter/Setter for HostBaseUrlAccessor, allowing overriding to isolate for unit tests.
        /// Should be initialized to default Getter in Initialize function.
        /// </summary>
        public Func<string> HostBaseUrlAccessor { get; set; }

        private readonly Tracer Tracer = AuthTracer.Tracer;

        #endregion Protected/Private fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolsController"/> class.
        /// </summary>
        public ProtocolsController()
        {
            // A missing choices manager throws from the constructor, so no action on this
            // controller can run without one.
            ChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();

            if (ChoicesManager == null)
            {
                AuthTracer.Tracer.WriteError("Unable to locate the Protocol Choices Manager");

                throw new ConfigurationErrorsException(Resources.NoProtocolChoicesManager);
            }
        }
        #endregion Constructors

        #region Overrides of BaseMvcController

        /// <summary>
        /// Initializes the specified request context.
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        protected override void Initialize(RequestContext requestContext)
        {
            base.Initialize(requestContext);

            // Set the default Getter.
            HostBaseUrlAccessor = RoutingHelper.GetHostBaseUrl;
        }

        #endregion Overrides of BaseController

        
        #region  Action Methods

        /// <summary>
        /// Returns the protocol choices available for the posted request token.
        /// </summary>
        /// <param name="requestToken">The request token.</param>
        /// <returns>The Action</returns>
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml" }, Order = 1)]
        [ControllerExceptionHandler(Order = 2)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Choices([ModelBinder(typeof(Obrotro.DeliveryServices.Mvc.ModelBinders.XmlPostedDataModelBinder))] RequestToken requestToken) 
        {
            // The model binder gives null for a body it cannot read into a RequestToken, which is
            // answered with 400.
            if (requestToken == null)
            {
                // The {0} placeholder gets no argument, so it is written out as is.
                Tracer.WriteError("[ProtocolsController.Choices] Error deserializing RequestToken message: {0} return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            try
            {
                //get the response
                var response = ChoicesManager.GetProtocolChoices(requestToken, HostBaseUrlAccessor(), Request);

                // The trace is guarded so the choice count is only worked out when verbose tracing
                // is on; a null response counts as 0 choices.
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[ProtocolsController.Choices] Sending RequestTokenChoices with {0} choices", response != null ? response.Choices.Count : 0);
                }
                // Success is returned as 300 Multiple Choices, not 200, and a null response is
                // still sent with that status.
                return new XmlResult()
                {
                    Data = response,
                    ContentType = "application/vnd.obrotro.requesttokenchoices+xml",
                    StatusCode = HttpStatusCode.MultipleChoices
                };
            }
            catch (Exception ex)
            {
                Helpers.AuthCoreLogger.RequestTokenChoicesFailed(ex);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }



        }
        #endregion  Action Methods

        /// <summary>
        /// The key for the Protocol choices redirect url key in the route data
        /// </summary>
        public static readonly string DefaultAppStateKey = "ObneZoService:RelativeRequestTokenChoices";
    }
}
