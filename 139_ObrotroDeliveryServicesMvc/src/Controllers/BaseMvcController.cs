namespace Obrotro.DeliveryServices.Mvc.Controllers
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.Controllers.HttpTracing;
    using Obrotro.DeliveryServices.Mvc.Controllers.Timing;
    using Obrotro.DeliveryServices.Mvc.PerformanceCounters;
    using Obrotro.DeliveryServices.Mvc.Route;
    using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// The base mvc controller.
    /// </summary>
    public abstract class BaseMvcController : Controller, IContentTypeHolder, IObneZoConsumer, ITimedActionConsumer
    {
        /// <summary>
        /// The Token Manager.
        /// </summary>
        private ITokenManager tokenManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseMvcController"/> class.
        /// </summary>
        protected BaseMvcController()
        {
            // Wrap the standard controller invoker with a tracing invoker, that handles
            // and traces HTTP exceptions in a consistent manner across the Hadrian set of services.
            // Additionally allow requests to be timed and instrumented in a common manner across all controllers.
            this.ActionInvoker = new TimedControllerActionInvoker(new TracingActionInvoker());

            // Specify the temp data provider (this can be over-ridden per-controller using the TempDataProviderFactoryServiceNameAttribute attribute)
            this.SetTempDataProvider();
        }

        /// <summary>
        /// Without the attribute, the framework's default TempDataProvider stays in place.
        /// </summary>
        private void SetTempDataProvider()
        {
            // Only the attribute declared on the concrete class is read; base classes are not
            // searched.
            TempDataProviderFactoryServiceNameAttribute factoryAttribute = this.GetCustomAttribute<TempDataProviderFactoryServiceNameAttribute>(false);
            if (factoryAttribute != null)
            {
                ITempDataProvider tempDataProvider = factoryAttribute.CreateTempDataProvider();
                // This runs in the constructor, so the provider is set before any action executes.
                this.TempDataProvider = tempDataProvider;
            }
        }

        private T GetCustomAttribute<T>(bool inherit)
        {
            // With no matching attribute, FirstOrDefault returns null, and the cast keeps it null
            // for the class type T.
            return (T)this.GetType().GetCustomAttributes(typeof(T), inherit).FirstOrDefault();
        }

        /// <summary>
        /// Gets the token manager.
        /// </summary>
        /// <remarks>
        /// This is not tested as it is an integration points with ThinkTecture.
        /// </remarks>
        public ITokenManager TokenManager
        {
            get
            {
                // The token manager is resolved lazily on first use and then cached for this
                // controller instance.
                return this.tokenManager ??
                       (this.tokenManager = ServiceLocation.GetInstance<ITokenManager>());
            }
        }

        /// <summary>
        /// Gets or sets the claims principal.
        /// </summary>
        public IClaimsPrincipal ClaimsPrincipal { get; set; }

        /// <summary>
        /// Gets or sets the token service.
        /// </summary>
        public ITokenService TokenService { get; set; }

        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        public IToken AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the accept content type.
        /// </summary>
        public string AcceptedContentType { get; set; }

        /// <summary>
        /// Gets the token manager service.
        /// </summary>
        /// <returns>
        /// The token manager service.
        /// </returns>
        /// <remarks>
        /// The returned <see cref="ITokenService"/> may not always be the same instance. 
        /// The call to <see cref="ITokenManager"/> to retrieve a 
        /// <see cref="ITokenService"/> is not expcted to be an expensive operation.
        /// </remarks>
        protected ITokenService GetTokenManagerService()
        {
            // The route data of the current request decides which token service is returned.
            return RouteDataTokenManagerUtilities.GetTokenManagerService(this.TokenManager, this.RouteData);
        }

        /// <summary>
        /// Creates an XML result.
        /// </summary>
        /// <param name="data">The data to serialize and include in the result.</param>
        /// <param name="contentType">The content type of the result data.</param>
        /// <returns>
        /// The XML result.
        /// </returns>
        protected static XmlResult Xml(object data, string contentType)
        {
            return new XmlResult
            {
                Data = data,
                ContentType = contentType
            };
        }

        /// <summary>
        /// Create an HTTP status action result.
        /// </summary>
        /// <param name="statusCode">The HTTP status code to be returned.</param>
        /// <returns>
        /// The HTTP status action result.
        /// </returns>
        protected static HttpStatusActionResult HttpStatus(HttpStatusCode statusCode)
        {
            return new HttpStatusActionResult(statusCode);
        }

        /// <summary>
        /// Create an HTTP 404 Not Found action result.
        /// </summary>
        /// <returns>
        /// The HTTP 404 Not Found action result.
        /// </returns>
        protected static HttpStatusActionResult NotFound()
        {
            return NotFound(string.Empty);
        }

        /// <summary>
        /// Create an HTTP 404 Not Found action result.
        /// </summary>
        /// <param name="errorReason">The explanation for why a resource could not be found.</param>
        /// <returns>
        /// The HTTP 404 Not Found action result.
        /// </returns>
        protected static HttpStatusActionResult NotFound(string errorReason)
        {
            var httpStatusActionResult = HttpStatus(HttpStatusCode.NotFound);
            
            // Null or empty reasons leave ErrorReason at its default.
            if (!string.IsNullOrEmpty(errorReason))
            {
                httpStatusActionResult.ErrorReason = errorReason;
            }

            return httpStatusActionResult;
        }

        /// <summary>
        /// Create an HTTP 400 Bad Request action result.
        /// </summary>
        /// <returns>
        /// The HTTP 400 Bad Request action result.
        /// </returns>
        protected static HttpStatusActionResult BadRequest()
        {
            return HttpStatus(HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Create an HTTP 403 Forbidden action result.
        /// </summary>
        /// <returns>
        /// The HTTP 403 Forbidden action result.
        /// </returns>
        protected static HttpStatusActionResult Forbidden()
        {
            return HttpStatus(HttpStatusCode.Forbidden);
        }

        /// <summary>
        /// Create an HTTP 406 Not Acceptable action result.
        /// </summary>
        /// <returns>
        /// The HTTP 406 Not Acceptable action result.
        /// </returns>
        protected static HttpStatusActionResult NotAcceptable()
        {
            return HttpStatus(HttpStatusCode.NotAcceptable);
        }

        /// <summary>
        /// Invoked when a timed controller action is completed.
        /// </summary>
        /// <param name="duration">The time taken in the controller action.</param>
        /// <param name="controllerContext">The controller's context.</param>
        /// <param name="actionName">The name of the action that was invoked.</param>
        public virtual void TimedActionOccurred(
            TimeSpan duration, 
            ControllerContext controllerContext, 
            string actionName)
        {
            // Get the instance name for the counter
            var instanceName = this.GetInstanceName(actionName);

                // Define the performance counter to record to - this method name is a bit confusing, it's really defining the instance
                using (var performanceCounter = new ControllerActionPerformanceCounter(instanceName))
                {
                    // Disposal inside the using releases the counter instance after each
                    // recording.
                    performanceCounter.RecordDuration(duration);
                }
        }

        /// <summary>
        /// Retrieves the performance counter instance name for a specific action.
        /// </summary>
        /// <param name="actionName">The name of the action being invoked.</param>
        /// <returns>The instance name.</returns>
        /// <remarks>
        /// The instance name contains details regarding request parameters.  Derived classes should
        /// override this method to customize the instance name to their specific implementation.
        /// </remarks>
        protected virtual string GetInstanceName(string actionName)
        {
            // Refine the class name to remove the word Controller from the end
            var instanceNameSafeCurrentController = this.GetType().Name;

            // "EndpointsController" is reduced to "Endpoints"; a class named only "Controller" is
            // reduced to an empty string.
            if (instanceNameSafeCurrentController.EndsWith("Controller", StringComparison.OrdinalIgnoreCase))
            {
                // The length of the suffix is removed, so matches that differ only in case are
                // trimmed too.
                instanceNameSafeCurrentController = instanceNameSafeCurrentController.Substring(0, instanceNameSafeCurrentController.Length - "Controller".Length);
            }

            // Put together the instance name string
            var instanceName = string.Format(
                "{0}:{1}:{2}:{3}",
                instanceNameSafeCurrentController,
                actionName,
                this.Request.HttpMethod,
                this.Request.ApplicationPath);

            // Ensure that the instance name is safe.
            instanceName = CounterInstanceBase.MakeSafeInstanceName(instanceName);

            // Example: "Endpoints:Endpoints:GET:/app", which is then made safe for counter
            // instance names.
            return instanceName;
        }
    }
}
