namespace Obrotro.DeliveryServices.Mvc.Controllers
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Web;
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.Contract;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route;
    using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

    /// <summary>
    /// Returns a list of endpoints in use by a particular service.
    /// </summary>
    [OutputCache(
        Duration = 0,
        VaryByParam = "*",
        NoStore = true)]
    public class EndpointsController : BaseMvcController
    {
        /// <summary>
        /// The content type of the endpoints document.
        /// </summary>
        private const string EndpointsContentType = "application/vnd.obrotro.endpoints+xml";

        /// <summary>
        /// Function used to retrieve the host base url.
        /// </summary>
        private readonly Func<string> hostBaseUrlAccessor;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointsController"/> class.
        /// </summary>
        public EndpointsController()
            : this(RoutingHelper.GetHostBaseUrl)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointsController"/> class.
        /// </summary>
        /// <param name="hostBaseUrlAccessor">
        /// Function used to retrieve the host base url.
        /// </param>
        /// <remarks>
        /// This constructor should only be called by unit tests. 
        /// 
        /// When the controller is used in the context of an MVC request, the default constructor should be used.
        /// </remarks>
        public EndpointsController(Func<string> hostBaseUrlAccessor)
        {
            // The accessor is called on every request, so a null one is rejected at construction.
            if (hostBaseUrlAccessor == null)
            {
                throw new ArgumentNullException("hostBaseUrlAccessor");
            }

            this.hostBaseUrlAccessor = hostBaseUrlAccessor;
        }

        /// <summary>
        /// Returns a list of endpoints published by the service.
        /// </summary>
        /// <returns>
        /// A list of endpoints.
        /// </returns>
        [ControllerExceptionHandler(Order = 3)]
        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = 1)]
        [AcceptResponseContentTypes(
            new[] { EndpointsContentType }, 
            Order = 2)]
        public ActionResult Endpoints()
        {
            // A missing configuration yields 500 instead of an empty list, so clients can tell the
            // two cases apart.
            RoutingConfiguration routingConfiguration =
                ServiceLocation.GetInstanceOrDefault<RoutingConfiguration>();
            if (routingConfiguration == null)
            {
                tracer.WriteError("Routing configuration missing or invalid, unable to return endpoints");
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            // A configuration without endpoints returns an empty document, not an error.
            var endpoints = routingConfiguration.Endpoints ?? Enumerable.Empty<EndpointRoute>();

            // Select is deferred; URLs are built during ToList, while the request context is
            // available.
            var endpointCollection =
                endpoints.Select(endpointRoute => new EndpointDto
                    {
                        Id = endpointRoute.Id,
                        Url = this.GetEndpointAbsoluteUrl(endpointRoute),
                        Capabilities = endpointRoute.Capabilities
                    });

            var endpointsDto =
                new EndpointsDto
                    {
                        Endpoints = endpointCollection.ToList()
                    };

            // The content type matches the one listed in AcceptResponseContentTypes.
            return Xml(
                endpointsDto, 
                EndpointsContentType);
        }

        /// <summary>
        /// Gets the endpoint URL, based on the endpoint and the current request.
        /// <para>
        /// If the URL is not absolute, it will be combined with the host base url of the current request.
        /// </para>
        /// </summary>
        /// <param name="endpointRoute">The <see cref="EndpointRoute"/>.</param>
        /// <returns>A string that represents the endpoint URL.</returns>
        private string GetEndpointAbsoluteUrl(EndpointRoute endpointRoute)
        {
            if (endpointRoute.IsAbsoluteUrl)
            {
                return endpointRoute.Url;
            }
            else
            {
                // A relative URL is resolved against the host base plus the application path.
                return this.GetFullUrl(endpointRoute.Url);
            }
        }

        /// <summary>
        /// Combines the specified relative URL to the host base.
        /// </summary>
        /// <param name="relativeUrl">The URL.</param>
        /// <returns>A combined URL.</returns>
        private string GetFullUrl(string relativeUrl)
        {
            HttpRequestBase request = this.HttpContext.Request;

            var hostBaseUrl = this.hostBaseUrlAccessor();
            // A null application path is treated as empty so that the combine step still works.
            var appPath = request.ApplicationPath ?? string.Empty;

            return RoutingHelper.PathCombine(hostBaseUrl, appPath, relativeUrl);
        }

        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer tracer = TraceHelper.Tracer;
    }
}
