/*
 * Serves the resources API: listing the resources a user can reach, describing one resource,
 * launching it over ICA or Rade, powering off or assigning its machine, and returning its icon
 * images. Each action checks its inputs and applies an optional scope and client device details to
 * the shared RequestWrapper. It then looks resources up through ResourceUtilities and returns XML,
 * file content or an HTTP status. Initialize builds the route resolver, image manager and
 * populators for each controller instance; RequestWrapper, the caches and GatewayState are
 * settable properties exposed through the implemented aspect interfaces. Images come from a
 * two-level cache, and a miss in both levels triggers a rebuild of the image data cache from every
 * resource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Web;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;
using Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment;
using Obrotro.DeliveryServices.ResourcesCommon.Parsers;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
using com.obrotro.wing.core;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Groups;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using System.Security.Claims;
using System.Web;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Controller for the DazzleResources API at /api/2.0/DazzleResources
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class DazzleResourcesController : BaseMvcController, IRequestWrapperConsumer, IUsernameHolder, IRouteResolverHolder, IIconCacheProvider, IImageDataCacheProvider, IGatewayStateHolder
    {
        /// <summary>
        /// Used to generate api urls
        /// </summary>
        private const string ControllerName = "DazzleResources";

        /// <summary>
        /// Used to generate api urls for RadeService redirects
        /// </summary>
        private const string RadeServiceAction = "RadeService";
        /// <summary>
        /// The Rade service route is built from these names when LaunchRade resolves the service
        /// URL that it passes to the launch.
        /// </summary>
        private const string RadeServiceController = "RadeService";
        /// <summary>
        /// The route-resolution hint, which evaluates to the controller and action names joined by
        /// a dot.
        /// </summary>
        private const string RadeServiceActionHint = RadeServiceController + "." + RadeServiceAction;

        /// <summary>
        /// Used when no size is explicitly specified as part of a call.
        /// </summary>
        private const int DefaultImageSize = 32;

        /// <summary>
        /// A single shared tracer; FindBestImageFormat also reads its TraceInfo flag so the
        /// accepted-format list is formatted only when information tracing is on.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Used to check for valid square icon sizes
        /// </summary>
        private static readonly int[] AllowedIconSizes = { 16, 24, 32, 48, 64, 96, 128, 256, 512 };

        /// <summary>
        /// The creation time is captured once per controller instance, and LaunchIca passes it to
        /// the ICA launch.
        /// </summary>
        public DazzleResourcesController()
        {
            this.CreatedTime = SystemTime.Now;
        }

        #region IContollerAspect Implementation

        /// <summary>
        /// RequestWrapper carries the scope, client device info and gateway set by the actions, and
        /// every resource lookup and launch reads it.
        /// </summary>
        public IRequestWrapper RequestWrapper { get; set; }

        /// <summary>
        /// Username stays null unless subscriptions are enabled and SetUserString has run.
        /// IsLaunchable and auto-provisioning read it.
        /// </summary>
        public string Username { get; set; }

        public IRouteResolver RouteResolver { get; set; }

        /// <summary>
        /// This is the first-level cache, keyed by thumbprint and query parameters, and holds
        /// single rendered images.
        /// </summary>
        public IImageCache ImageCache { get; set; }

        /// <summary>
        /// This is the second-level cache, keyed by thumbprint only, and holds each resource's
        /// whole image collection, from which single images are extracted.
        /// </summary>
        public IImageDataCache ImageDataCache { get; set; }

        /// <summary>
        /// When present, the launch and power actions copy this gateway onto RequestWrapper just
        /// before launching.
        /// </summary>
        public GatewayState GatewayState { get; set; }

        /// <summary>
        /// The setter is private, so only the constructor sets this value.
        /// </summary>
        public DateTime CreatedTime { get; private set; }

        #endregion // IContollerAspect Implementation

        /// <summary>
        /// Resource populators
        /// </summary>
        public IEnumerable<IResourcePopulator> ResourcePopulators { get; set; }

        /// <summary>
        /// Initialize overwrites this with a new WingResourceImageManager, so a value assigned
        /// earlier does not survive. UpdateImageDataCache uses it to build image collections.
        /// </summary>
        public IResourceImageManager ResourceImageManager { get; set; }

        /// <summary>
        /// Called when a new instance of the controller is created.
        /// </summary>
        protected override void Initialize(RequestContext requestContext)
        {
            // The base initialization runs first, so the request context is set up before the
            // route resolver is built from it.
            base.Initialize(requestContext);

            // An absolute route resolver, so URLs that the populators and launch DTOs produce are
            // full URLs for this request.
            this.RouteResolver = new MvcAbsoluteRouteResolver(requestContext);
            this.ResourceImageManager = new WingResourceImageManager();
            // Populators are built per controller instance. RequestWrapper is not passed to them
            // here; SetPopulatorRequestContext supplies it just before each conversion.
            ResourcePopulators = CreatePopulators(this.RouteResolver, this.ResourceImageManager);
        }


        /// <summary>
        /// Creates resource populators
        /// </summary>
        private static IResourcePopulator[] CreatePopulators(IRouteResolver routeResolver, IResourceImageManager imageManager)
        {
            // Four populators, each given the controller name and route resolver, and only the
            // first given the image manager. ResourcePopulatorUtilities applies them to every
            // resource DTO.
            var populators = new IResourcePopulator[]
            {
                new DazzleResourcesPopulator(ControllerName, routeResolver, imageManager),
                new DazzleSubscriptionsPopulator(ControllerName, routeResolver),
                new VirtualPropertiesPopulator(ControllerName, routeResolver),
                new RequestScopePopulator(ControllerName, routeResolver)
            };

            // A fresh array is returned on each call, so each controller instance has its own
            // populators, whose RequestWrapper can be set without touching other requests.
            return populators;
        }

        #region List Actions
        ///<summary>
        ///Lists all resources that the current user has access to.
        ///The query parameter "group" may be specified an unlimited number of times to combine all resources 
        ///into a single "virtual resource" composed of the available resource parameters.
        ///
        ///EX - GET /api/2.0/DazzleResources/List 
        ///EX - GET /api/2.0/DazzleResources/List?group=Obrotro.Compute&group=Obrotro.Storage 
        ///
        ///EX - GET /api/2.0/DazzleResources/List?subscriptionStatus=Subscribed
        ///EX - GET /api/2.0/DazzleResources/List?subscriptionStatus=Subscribed&subscriptionStatus=AutoSubscribed
        ///</summary>

        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = 1)]
        [AcceptResponseContentTypes("application/vnd.obrotro.resources+xml", Order = 4)]
        [GatewayFilter(Order = 3)]
        [ClaimsAuthRequired(Order = 2)]
        [RequestWrapperController(Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public ActionResult List(List<string> group = null, string scope = null, [ModelBinder(typeof(QueryStringEnumListModelBinder<SubscriptionStatusDto>))]HashSet<SubscriptionStatusDto> subscriptionStatus = null, string clientName = null, string clientAddress = null)
        {
            // The counter is disposed on every exit, including the early scope error return, so
            // the whole action body is measured.
            using (new ListBodyCounter())
            {
                // This must run before SubscribeAutoProvisionedResources below, because that call
                // receives this.Username, which is null when subscriptions are disabled.
                SetUserStringIfRequired();

                ActionResult errorResult;
                // A scope other than null or one of the two prelaunch markers ends the request
                // here with 400 before any enumeration.
                if (!SetRequestScope(this.RequestWrapper, scope, out errorResult))
                {
                    return errorResult;
                }

                // Client device details are recorded before enumeration, so resource lookup sees
                // them.
                this.RequestWrapper.SetClientDeviceInfo(clientAddress, clientName);

                // A FarmUnavailableException in enumeration yields an empty result rather than an
                // error, so List then returns an empty resource list.
                var resourcesEnumerationResult = GetResourcesEnumerationResult();

                // When auto-provisioning reports true, resources are enumerated a second time so
                // that the DTOs are built from a fresh result rather than the one taken before
                // subscribing.
                if (AutoProvisionUtilities.SubscribeAutoProvisionedResources(this.Username, resourcesEnumerationResult.Resources, this.RequestWrapper))
                {
                    resourcesEnumerationResult = GetResourcesEnumerationResult();
                }

                // The scope is read back from RequestWrapper rather than taken from the raw
                // parameter, so a case variant such as "$Prelaunch$" reaches the DTOs in the
                // canonical form that TryParseScope produced.
                var resourcesDto = GetResourcesDto(resourcesEnumerationResult, group, subscriptionStatus, RequestWrapper.GetScope());

                return Xml(resourcesDto, "application/vnd.obrotro.resources+xml");
            }
        }

        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = 1)]
        [AcceptResponseContentTypes("application/vnd.obrotro.resources+xml", Order = 4)]
        [GatewayFilter(Order = 3)]
        [ClaimsAuthRequired(Order = 2)]
        [RequestWrapperController(Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public ActionResult ListWithoutAutoProvision(List<string> group = null, string scope = null, [ModelBinder(typeof(QueryStringEnumListModelBinder<SubscriptionStatusDto>))]HashSet<SubscriptionStatusDto> subscriptionStatus = null, string clientName = null, string clientAddress = null)
        {
            // This action matches List step for step, minus the auto-provisioning call and the
            // second enumeration, and it has its own counter so the two are measured apart.
            using (new ListWithoutAutoProvisionBodyCounter())
            {
                SetUserStringIfRequired();

                ActionResult errorResult;
                if (!SetRequestScope(this.RequestWrapper, scope, out errorResult))
                {
                    return errorResult;
                }

                this.RequestWrapper.SetClientDeviceInfo(clientAddress, clientName);

                var resourcesEnumerationResult = GetResourcesEnumerationResult();

                // Without the auto-provisioning step, only resources already subscribed report
                // Subscribed or AutoSubscribed, so a subscriptionStatus filter sees the state as
                // stored.
                var resourcesDto = GetResourcesDto(resourcesEnumerationResult, group, subscriptionStatus, RequestWrapper.GetScope());

                return Xml(resourcesDto, "application/vnd.obrotro.resources+xml");
            }
        }

        #endregion /// List Actions

        /// <summary>
        /// To get details about a specific resource.
        /// </summary>        
        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = 1)]
        [AcceptResponseContentTypes("application/vnd.obrotro.resource+xml", Order = 4)]
        [ClaimsAuthRequired(Order = 2)]
        [GatewayFilter(Order = 3)]
        [RequestWrapperController(Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public ActionResult Index([ModelBinder(typeof(SanitisedStringBinder))] string id, string clientName = null, string clientAddress = null, string scope = null)
        {
            // An id that the sanitising binder turns into null or empty is rejected with 400
            // before scope parsing.
            if (string.IsNullOrEmpty(id))
            {
                Tracer.WriteWarning("Missing or invalid resource id");

                return HttpStatus(HttpStatusCode.BadRequest);
            }

            ActionResult errorResult;
            // Index validates the scope before the resource lookup, so a bad scope gives 400 even
            // for an unknown id.
            if (!SetRequestScope(this.RequestWrapper, scope, out errorResult))
            {
                return errorResult;
            }

            this.RequestWrapper.SetClientDeviceInfo(clientAddress, clientName);

            // The lookup goes through RequestWrapper, so the resource must be visible to the
            // current request; a missing or inaccessible id both give 404.
            var resourceWrapper = ResourceUtilities.FindResourceById(RequestWrapper, id, false);
            if (resourceWrapper == null)
            {
                Tracer.WriteInformation("Failed to find resource with id: {0}", id);
                return HttpStatus(HttpStatusCode.NotFound);
            }

            // The user string is computed only after the resource is found, so a 404 returns
            // without touching the subscriptions manager.
            SetUserStringIfRequired();

            var resourceDto = GetResourceDto(resourceWrapper, RequestWrapper.GetScope());

            return Xml(resourceDto, "application/vnd.obrotro.resource+xml");
        }

        #region Launch Actions
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.launchparams+xml", Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.launchdata+xml", Order = 4)]
        [ClaimsAuthRequired(Order = 2)]
        [GatewayFilter(Order = 3)]
        [RequestWrapperController(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult LaunchIca([ModelBinder(typeof(SanitisedStringBinder))] string id, [ModelBinder(typeof(SanitisedStringBinder))] string retryKey, [ModelBinder(typeof(XmlPostedDataModelBinder))] LaunchParametersDto launchParams, string scope = null, [ModelBinder(typeof(SanitisedStringBinder))] string retryIdHint = null)
        {
            // Both the id and the posted launch parameters are required; either one missing gives
            // 400 before the scope is applied.
            if (string.IsNullOrEmpty(id))
            {
                Tracer.WriteWarning("Missing or invalid resource id");

                return HttpStatus(HttpStatusCode.BadRequest);
            }

            if (launchParams == null)
            {
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            ActionResult errorResult;
            if (!SetRequestScope(this.RequestWrapper, scope, out errorResult))
            {
                return errorResult;
            }

            SetUserStringIfRequired();

            // Parse errors come back through errorResult instead of an exception, and any non-null
            // result is returned as is.
            var launchSettings = LaunchControllerUtilities.ParseLaunchParameters(launchParams, out errorResult);
            if (errorResult != null)
            {
                return errorResult;
            }

            // The launch-specific client device info comes from the posted parameters, not from
            // query strings as in List and Index.
            RequestWrapper.SetLaunchClientDeviceInfo(launchParams);

            // The gateway is applied only when one was provided, so a request without gateway
            // state keeps RequestWrapper's existing gateway setting.
            if (this.GatewayState != null)
            {
                this.RequestWrapper.SetGateway(this.GatewayState);
            }

            LaunchResult launchResult;
            // IsLaunchable is passed as a delegate, so the subscription check runs inside the
            // launch logic against the resource it selects. CreatedTime and the retry key and hint
            // are also passed in.
            var launchBestResult = LaunchUtilities.IcaLaunchBestResult(RequestWrapper, id, launchSettings, CreatedTime, retryKey, IsLaunchable, out launchResult, retryIdHint);

            // Any status other than Success becomes a 404 whose reason text is chosen by
            // CreateLaunchNotFoundErrorResult.
            if (launchBestResult != LaunchUtilities.LaunchBestResultStatus.Success)
            {
                return CreateLaunchNotFoundErrorResult(launchBestResult);
            }

            // The launch result is converted with the absolute route resolver, so any URLs in the
            // launch data point back to this controller.
            var launchResultDto = LaunchControllerUtilities.ConvertToDto(this.RouteResolver, ControllerName, launchResult);

            return Xml(launchResultDto, "application/vnd.obrotro.launchdata+xml");
        }

        /// <summary>
        /// Applies the requested scope to the request, or produces a Bad Request result if the scope is not recognised.
        /// </summary>
        private static bool SetRequestScope(IRequestWrapper request, string scopeString, out ActionResult errorResult)
        {
            // A null scope parses as success with a null parsed scope, so SetScope(null) is still
            // called and an absent scope is applied explicitly.
            string parsedScope;
            if (TryParseScope(scopeString, out parsedScope))
            {
                request.SetScope(parsedScope);
                errorResult = null;
                return true;
            }

            // Only the rejected scope is logged. The result is a bare 400 without a reason text.
            Tracer.WriteError("Invalid Scope '{0}' passed to request", scopeString);
            errorResult = new HttpStatusActionResult(HttpStatusCode.BadRequest);
            return false;
        }

        /// <summary>
        /// The marker strings are compared as literals, which is why localisation analysis is
        /// switched off for this method.
        /// </summary>
        [Localizable(false)]
        private static bool TryParseScope(string scope, out string parsedScope)
        {
            // parsedScope is cleared first so the false path also leaves it null.
            parsedScope = null;

            if (scope == null)
            {
                return true;
            }

            // The comparison ignores case but the stored value is the uppercase literal; for
            // example "$prelaunch$" becomes "$PRELAUNCH$".
            if (Strings.EqualsIgnoreCase(scope, "$PRELAUNCH$"))
            {
                parsedScope = "$PRELAUNCH$";
                return true;
            }

            if (Strings.EqualsIgnoreCase(scope, "$ANONYMOUS_PRELAUNCH$"))
            {
                parsedScope = "$ANONYMOUS_PRELAUNCH$";
                return true;
            }

            // Any other value fails, including the empty string, which is not treated like null.
            return false;
        }

        /// <summary>
        /// Each known failure status maps to a 404 with a matching reason text. Any other
        /// non-success status gives a 404 with no reason.
        /// </summary>
        private static ActionResult CreateLaunchNotFoundErrorResult(LaunchUtilities.LaunchBestResultStatus status)
        {
            switch (status)
            {
                case LaunchUtilities.LaunchBestResultStatus.SubscriptionStatusInvalid:
                    return NotFound("SubscriptionStatusInvalid");
                case LaunchUtilities.LaunchBestResultStatus.ResourceNotFound:
                    return NotFound("ResourceNotFound");
                case LaunchUtilities.LaunchBestResultStatus.ResourceDisabled:
                    return NotFound("ResourceDisabled");
                default:
                    return NotFound();
            }
        }

        /// <summary>
        /// Rade launches skip the scope and retry parameters that LaunchIca accepts, and run their
        /// checks in this controller rather than in LaunchUtilities.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.launchparams+xml", Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.launchdata+xml", Order = 4)]
        [ClaimsAuthRequired(Order = 2)]
        [GatewayFilter(Order = 3)]
        [RequestWrapperController(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult LaunchRade([ModelBinder(typeof(SanitisedStringBinder))] string id, [ModelBinder(typeof(XmlPostedDataModelBinder))] LaunchParametersDto launchParams)
        {
            // Unlike LaunchIca, there is no separate null check on launchParams; the parsed result
            // decides through errorResult.
            if (string.IsNullOrEmpty(id))
            {
                Tracer.WriteWarning("Missing or invalid resource id");

                return HttpStatus(HttpStatusCode.BadRequest);
            }

            ActionResult errorResult;
            var launchSettings = LaunchControllerUtilities.ParseLaunchParameters(launchParams, out errorResult);
            if (errorResult != null)
            {
                return errorResult;
            }

            SetUserStringIfRequired();

            RequestWrapper.SetLaunchClientDeviceInfo(launchParams);

            // The checks run in a fixed order: existence, enabled, subscription, then Rade client
            // support. Each failure returns 404 with its own reason text, and the first failure
            // wins.
            var resourceWrapper = FindResourceById(id);
            if (resourceWrapper == null)
            {
                Tracer.WriteWarning("LaunchRade request with missing/unauthorised id");
                return NotFound("ResourceNotFound");
            }
            // A disabled resource is rejected before the subscription lookup, so the subscriptions
            // manager is not consulted for it.
            if (!resourceWrapper.Enabled)
            {
                Tracer.WriteWarning("Ignoring launch request for disabled resource: '{0}'", id);
                return NotFound("ResourceDisabled");
            }
            if (!IsLaunchable(resourceWrapper))
            {
                Tracer.WriteWarning("Ignoring launch request for unsubscribed resource: '{0}'", id);
                return NotFound("SubscriptionStatusInvalid");
            }
            // The resource must list the Rade client type; without it the launch is refused as
            // UnsupportedOperation even though it is subscribed.
            if (!resourceWrapper.ClientTypes.Contains(Obrotro.DeliveryServices.ResourcesCommon.Models.ClientTypes.Rade))
            {
                Tracer.WriteWarning("Ignoring streaming launch request for resource with no streaming launch support: '{0}'", id);
                return NotFound("UnsupportedOperation");
            }

            // The Rade service URL is resolved absolutely from this request's route, and
            // RadeLaunch receives it.
            var serviceUrl = RouteResolver.ResolveRoute(RouteValueUtilities.CreateActionRouteValues(RadeServiceController, RadeServiceAction), RadeServiceActionHint);

            if (this.GatewayState != null)
            {
                this.RequestWrapper.SetGateway(this.GatewayState);
            }
            // The launch uses the wrapped resource model, not the wrapper, and the gateway has
            // already been applied when present.
            var launchResult = LaunchUtilities.RadeLaunch(RequestWrapper, resourceWrapper.Resource, launchSettings, serviceUrl);
            var launchResultDto = LaunchControllerUtilities.ConvertToDto(RouteResolver, ControllerName, launchResult);

            return Xml(launchResultDto, "application/vnd.obrotro.launchdata+xml");
        }
        #endregion /// Launch Actions

        #region MachinePowerOff Actions
        /// <summary>
        /// A missing request content type is accepted here, unlike the launch actions, so a
        /// body-less power-off post is not rejected by the content type filter.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.machinepoweroffparams+xml", AllowMissingContentType = true, Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.machinepoweroff+xml", Order = 4)]
        [ClaimsAuthRequired(Order = 2)]
        [GatewayFilter(Order = 3)]
        [RequestWrapperController(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult MachinePowerOff([ModelBinder(typeof(SanitisedStringBinder))] string id, [ModelBinder(typeof(XmlPostedDataModelBinder))] MachinePowerOffParametersDto powerOffParams)
        {
            if (string.IsNullOrEmpty(id))
            {
                Tracer.WriteWarning("Missing or invalid resource id");

                return HttpStatus(HttpStatusCode.BadRequest);
            }

            // The user string is computed before the lookup, because IsLaunchable below may need
            // Username for the subscription query.
            SetUserStringIfRequired();

            this.RequestWrapper.SetClientDeviceInfo(powerOffParams);

            // The parameters are parsed without an error output. Any failure shows up only in the
            // settings that this returns.
            var powerOffSettings = MachinePowerOffControllerUtilities.ParseMachinePowerOffParameters(powerOffParams);

            // The order here differs from LaunchRade: support for power-off is checked before the
            // subscription check, so an unsupported resource reports UnsupportedOperation even
            // when unsubscribed.
            var resourceWrapper = FindResourceById(id);
            if (resourceWrapper == null)
            {
                Tracer.WriteWarning("Machine Power-Off request with missing/unauthorised id");
                return NotFound("ResourceNotFound");
            }
            if (!resourceWrapper.Enabled)
            {
                Tracer.WriteWarning("Ignoring Machine Power-Off request for disabled resource: '{0}'", id);
                return NotFound("ResourceDisabled");
            }
            if (!MachineControlUtilities.SupportsMachinePowerOff(resourceWrapper.Resource))
            {
                Tracer.WriteWarning("Machine Power-Off request for resource that does not support that operation: '{0}'", id);
                return NotFound("UnsupportedOperation");
            }
            if (!IsLaunchable(resourceWrapper))
            {
                Tracer.WriteWarning("Ignoring Machine Power-Off request for unsubscribed resource: '{0}'", id);
                return NotFound("SubscriptionStatusInvalid");
            }

            var powerOffResult = MachineControlUtilities.PowerOff(RequestWrapper, resourceWrapper.Resource, powerOffSettings);
            // The result conversion is delegated, so the HTTP status and body for each power-off
            // outcome are decided outside this controller.
            return MachinePowerOffControllerUtilities.ConvertToResult(powerOffResult);
        }
        #endregion /// MachinePowerOff Actions

        #region AssignDesktop Actions
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.assigndesktopparams+xml", AllowMissingContentType = true, Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.assigndesktop+xml", Order = 4)]
        [ClaimsAuthRequired(Order = 2)]
        [GatewayFilter(Order = 3)]
        [RequestWrapperController(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult AssignDesktop([ModelBinder(typeof(SanitisedStringBinder))] string id, [ModelBinder(typeof(XmlPostedDataModelBinder))] AssignDesktopParametersDto assignDesktopParams)
        {
            // Only a null id is rejected here. Every rejection below returns 404 without a reason
            // text, unlike the power-off and launch actions.
            if (id == null)
            {
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            SetUserStringIfRequired();

            // The posted assignment parameters also carry the client device info recorded on
            // RequestWrapper.
            this.RequestWrapper.SetClientDeviceInfo(assignDesktopParams);

            var assignmentSettings = AssignDesktopControllerUtilities.ParseAssignDesktopParameters(assignDesktopParams);

            // There is no enabled or subscription check on this path; existence and assignment
            // support are the only gates.
            var resourceWrapper = FindResourceById(id);
            if (resourceWrapper == null)
            {
                Tracer.WriteWarning("Assign Desktop request with missing/unauthorised id");
                return NotFound();
            }
            if (!MachineControlUtilities.SupportsAssign(resourceWrapper.Resource))
            {
                Tracer.WriteWarning("Assign Desktop request for resource that does not support that operation: '{0}'", resourceWrapper.Id);
                return NotFound();
            }

            // The assignment runs against the resource model, and the conversion decides the
            // response.
            var assignResult = MachineControlUtilities.Assign(RequestWrapper, resourceWrapper.Resource, assignmentSettings);
            return AssignDesktopControllerUtilities.ConvertToResult(assignResult);
        }
        #endregion /// AssignDesktop Actions

        #region Icon Actions

        ///<summary>
        /// 
        ///Given a valid thumbprint identifying a resource's icon(s), will return the specified icon image.
        ///
        ///EX - GET /api/2.0/DazzleResources/Image/47c69b0224f47c10966cce12a4395ac5?acceptTypes=image/png 
        ///EX - GET /api/2.0/DazzleResources/Image/47c69b0224f47c10966cce12a4395ac5?acceptTypes=image/vnd.ms-dds
        ///EX - GET /api/2.0/DazzleResources/Image/47c69b0224f47c10966cce12a4395ac5?acceptTypes=image/vnd.ms-dds,image/png 
        ///EX - GET /api/2.0/DazzleResources/Image/47c69b0224f47c10966cce12a4395ac5?acceptTypes=image/png&size=32 
        ///EX - GET /api/2.0/DazzleResources/Image/47c69b0224f47c10966cce12a4395ac5?acceptTypes=image/png&depth=32 
        ///</summary>

        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = 1)]
        [ClaimsAuthRequired(Order = 2)]
        [RequestWrapperController(Order = 3)]
        [IconCacheWebAppStateProvider(Order = 4)]
        [ImageDataCacheWebAppStateProvider(Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public ActionResult Image([ModelBinder(typeof(SanitisedStringBinder))] string thumbprint, [ModelBinder(typeof(AcceptTypesBinder))] string[] acceptTypes, int? size, int? depth, string clientName = null, string clientAddress = null)
        {
            // One counter covers all three outcomes: a cache hit, a hit after rebuild, and not
            // found.
            using (new GetImageWholeBodyCounter())
            {
                if (string.IsNullOrEmpty(thumbprint))
                {
                    Tracer.WriteWarning("Missing or invalid image thumbprint");

                    return BadRequest();
                }

                ActionResult errorResult;
                // The first usable format in the client's accepted types wins. If none is usable
                // the request ends with 406 before size validation.
                var format = FindBestImageFormat(acceptTypes, out errorResult);
                if (errorResult != null)
                {
                    return errorResult;
                }

                // A null size passes and later defaults to 32; a given size must be one of the
                // allowed square sizes, so size=20 gives 400.
                if (!IsValidImageSize(size))
                {
                    Tracer.WriteWarning("Image requested with unhandled size: '{0}'", size);

                    return BadRequest();
                }

                this.RequestWrapper.SetClientDeviceInfo(clientAddress, clientName);

                // The query parameters form the first-level cache key together with the
                // thumbprint, so the same thumbprint at two sizes is cached as two entries.
                var queryParameters = new ImageParametersQuery { Format = format, Size = size, Depth = depth };

                IImageContent image;
                // The first-level cache is tried first. On a miss, the second level extracts the
                // image from the stored collection and also adds it to the first level for later
                // requests.
                if (TryGetImageFromImageCache(thumbprint, queryParameters, out image)
                    || TryGetImageFromImageDataCache(thumbprint, queryParameters, out image))
                {
                    // A hit can still carry a null image when the collection has no match for the
                    // requested format and size; that is answered with 404 instead of an empty
                    // file.
                    return image == null ? NotFound() : File(image);
                }

                // Neither cache knows the thumbprint, so image data for every resource visible to
                // this request is loaded before one more lookup.
                UpdateImageDataCache();

                // check the update actually cached the requested thumbprint
                if (TryGetImageFromImageDataCache(thumbprint, queryParameters, out image))
                {
                    // This is the only retry. If the rebuilt data still lacks the thumbprint, the
                    // request falls through to 404.
                    return image == null ? NotFound() : File(image);
                }

                Tracer.WriteWarning("No image found for any resources with thumbprint '{0}'", thumbprint);
                return NotFound();
            }
        }

        ///<summary>
        /// 
        ///Given a valid thumbprint identifying a resource's icon(s), will return that icon's .ico.
        ///
        ///EX - GET /api/2.0/DazzleResources/ico/47c69b0224f47c10966cce12a4395ac5 
        ///</summary>

        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = 1)]
        [AcceptResponseContentTypes("image/vnd.microsoft.icon", Order = 3)]
        [ClaimsAuthRequired(Order = 2)]
        [RequestWrapperController(Order = 4)]
        [IconCacheWebAppStateProvider(Order = 5)]
        [ImageDataCacheWebAppStateProvider(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult Ico([ModelBinder(typeof(SanitisedStringBinder))] string thumbprint, string clientName = null, string clientAddress = null)
        {
            // Shares the image counter with Image, so icon and image requests are measured
            // together.
            using (new GetImageWholeBodyCounter())
            {
                if (string.IsNullOrEmpty(thumbprint))
                {
                    Tracer.WriteWarning("Missing or invalid image thumbprint");

                    return BadRequest();
                }

                this.RequestWrapper.SetClientDeviceInfo(clientAddress, clientName);

                // Size 0 with a value set is the marker that TryGetImageFromImageDataCache turns
                // into a Win32 .ico extraction instead of a sized image. Image requests cannot
                // send it because 0 is not an allowed size.
                var icoQueryParameters = new ImageParametersQuery { Format = ImageFormat.Ico, Size = 0 };

                IImageContent icon;
                // Same two-level lookup as Image. The .ico is cached in the first level under its
                // own Ico/size-0 key.
                if (TryGetImageFromImageCache(thumbprint, icoQueryParameters, out icon)
                    || TryGetImageFromImageDataCache(thumbprint, icoQueryParameters, out icon))
                {
                    return icon == null ? NotFound() : File(icon);
                }

                // Loads image data for every resource, as in Image, before a single retry.
                UpdateImageDataCache();

                // check the update actually cached the requested thumbprint
                if (TryGetImageFromImageDataCache(thumbprint, icoQueryParameters, out icon))
                {
                    return icon == null ? NotFound() : File(icon);
                }

                Tracer.WriteWarning("No icon found for any resources with thumbprint '{0}'", thumbprint);
                return NotFound();
            }
        }
        #endregion /// Icon Actions

        #region private methods
        /// <summary>
        /// Wraps the raw bytes in a file result whose content type comes from the image's own
        /// format, not from the requested format.
        /// </summary>
        private FileContentResult File(IImageContent imageData)
        {
            return File(imageData.Content, imageData.Format.ToMimeType());
        }

        /// <summary>
        /// A new manager is created for each call. The callers dispose it with using, so none is
        /// kept between calls.
        /// </summary>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();

            return factory.Create();
        }

        /// <summary>
        /// Creates and disposes a whole manager just to read the Enabled flag, and this runs once
        /// per call of SetUserStringIfRequired.
        /// </summary>
        private static bool IsSubscriptionsEnabled()
        {
            using (var manager = GetSubscriptionsManager())
            {
                return manager.Enabled;
            }
        }

        /// <summary>
        /// Comprehensive maps to Complete. Any unrecognised value is reported as Empty rather than
        /// raising an error.
        /// </summary>
        private static EnumerationResultTypeDto ConvertEnumerationType(EnumerationType enumerationType)
        {
            switch (enumerationType)
            {
                case EnumerationType.Empty:
                    return EnumerationResultTypeDto.Empty;
                case EnumerationType.Comprehensive:
                    return EnumerationResultTypeDto.Complete;
                case EnumerationType.Partial:
                    return EnumerationResultTypeDto.Partial;
                default:
                    return EnumerationResultTypeDto.Empty;
            }
        }

        /// <summary>
        /// Attempts to find a resource with the given ID and returns null if not found.
        /// </summary>
        private ResourceWrapper FindResourceById(string id)
        {
            // The false flag is passed unchanged, as in Index, so both lookups behave alike.
            // Unlike Index, a miss is logged here as a warning.
            var wrapper = ResourceUtilities.FindResourceById(this.RequestWrapper, id, false);
            if (wrapper == null)
            {
                Tracer.WriteWarning("Request for missing/inaccessible resource id: '{0}'", id);
            }

            return wrapper;
        }

        /// <summary>
        /// Converts the given resources into a new collection of DTOs.
        /// </summary>
        /// <param name="resourcesEnumerationResult"></param>
        /// <param name="groupNames">A list of resource names to combine into a "virtual" resource.</param>
        /// <param name="subscriptionStatuses">A collection of SubscriptionStatusDtos</param>
        /// <returns>The dtos</returns>
        private ResourcesDto GetResourcesDto(ResourcesEnumerationResult resourcesEnumerationResult, IEnumerable<string> groupNames, HashSet<SubscriptionStatusDto> subscriptionStatuses, string scope)
        {
            // The counter covers scope tagging, population, filtering and enumeration-type
            // conversion together.
            using (new ConvertResourcesCounter())
            {
                var resources = resourcesEnumerationResult.Resources;

                // Each wrapper is tagged with the scope before population, so the populators can
                // read it. A null scope leaves the wrappers untouched.
                if(scope != null)
                {
                    foreach(var resourceWrapper in resources)
                    {
                        resourceWrapper.RequestScope = scope;
                    }
                }

                // This must precede ConvertResources, since the subscriptions populator reads
                // RequestWrapper during conversion.
                this.SetPopulatorRequestContext();

                var resourcesDto = ResourcePopulatorUtilities.ConvertResources(base.ControllerContext, ResourcePopulators, resources);
                // Filtering runs after population because the subscription filter reads the status
                // that the populators wrote into each DTO.
                resourcesDto.Resources = FilterResourcesByPropertiesAndSubscriptionStatus(resourcesDto.Resources, groupNames, subscriptionStatuses);

                var enumerationResultType = ConvertEnumerationType(resourcesEnumerationResult.EnumerationType);
                // The enumeration type is recorded even when filtering removed everything, so a
                // Partial or Complete result can still have an empty list.
                resourcesDto.SetEnumerationResultType(enumerationResultType);

                return resourcesDto;
            }
        }

        /// <summary>
        /// Converts the given resource into a DTO.
        /// </summary>
        /// <param name="resourceWrapper"></param>
        /// <returns>The DTO</returns>
        private ResourceDto GetResourceDto(ResourceWrapper resourceWrapper, string requestScope)
        {
            // Same scope tagging as the list path, applied to the single wrapper.
            if(requestScope != null)
            {
                resourceWrapper.RequestScope = requestScope;
            }

            this.SetPopulatorRequestContext();
            // The same populator set as the list path is used, so a single resource DTO carries
            // the same fields as an entry in List.
            var resourceDto = ResourcePopulatorUtilities.ConvertResource(base.ControllerContext, ResourcePopulators, resourceWrapper);

            return resourceDto;
        }

        /// <summary>
        /// Set RequestWrapper in DazzleSubscriptionsPopulator as it depends on the RequestWrapper property.
        /// </summary>
        private void SetPopulatorRequestContext()
        {
            // OfType selects the subscriptions populator by type, and only those get the wrapper.
            // The other populators are left alone.
            var subscriptionsPopulator = this.ResourcePopulators.OfType<DazzleSubscriptionsPopulator>();
            foreach (var populator in subscriptionsPopulator)
            {
                populator.RequestWrapper = this.RequestWrapper;
            }
        }

        private ResourcesEnumerationResult GetResourcesEnumerationResult()
        {
            // Only FarmUnavailableException is caught; any other exception from enumeration
            // propagates to the action's exception handling.
            try
            {
                return ResourceUtilities.FindResources(this.RequestWrapper);
            }
            catch (FarmUnavailableException)
            {
                // if the farm is unavailable ALL resources are obviously unavailable
                var resourcesEnumerationResult = new ResourcesEnumerationResult
                {
                    Resources = new System.Collections.ObjectModel.Collection<ResourceWrapper>(),
                    EnumerationType = Obrotro.DeliveryServices.ResourcesCommon.Models.EnumerationType.Empty
                };
                // An empty collection with EnumerationType.Empty lets List still return a
                // well-formed XML body instead of an error.
                return resourcesEnumerationResult;
            }
        }

        private bool IsLaunchable(ResourceWrapper resource)
        {
            // The manager is disposed on every return path, including the two early true results.
            using (var manager = GetSubscriptionsManager())
            {
                // With subscriptions disabled every resource counts as launchable, so Username,
                // which is then null, is never used.
                if (!manager.Enabled)
                {
                    return true;
                }

                var workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();
                // Resources whose workflow is not supported also bypass the subscription check and
                // count as launchable.
                if (!WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource, this.RequestWrapper))
                {
                    return true;
                }

                // The lookup is keyed by the user string and the resource id, so SetUserString
                // must have run first; every caller in this class calls SetUserStringIfRequired
                // before reaching here.
                var subscription = manager.GetSubscription(this.Username, resource.Id);

                // Launchability is decided from the subscription object as stored, which may be
                // null when the user has none for this resource.
                return SubscriptionUtilities.IsLaunchable(subscription);
            }
        }

        private void SetUserStringIfRequired()
        {
            // When subscriptions are disabled Username keeps whatever value it already had, which
            // is null on a fresh controller.
            if (IsSubscriptionsEnabled())
            {
                SetUserString();
            }
        }

        private void SetUserString()
        {
            var userStringProvider = ServiceLocation.GetInstance<IUserStringProvider>();

            // The user string is derived from the request's claims principal by the located
            // provider.
            this.Username = userStringProvider.GetUserString(this.ClaimsPrincipal);
            if (this.Username == null)
            {
                Tracer.WriteError("Unable to calculate user string required for subscriptions");
                DazzleResourcesLogger.LogFailedToGenerateUserString();

                // The action is abandoned by throwing with a 403 result attached, because this
                // helper returns void and cannot return a result itself.
                var result = HttpStatus(HttpStatusCode.Forbidden);
                throw new ControllerActionException(result);
            }
        }
        #endregion

        /// <summary>
        /// Two independent filters. Subscription status removes whole resources, while group names
        /// only trim attributes inside the DTOs that remain.
        /// </summary>
        private static List<ResourceDto> FilterResourcesByPropertiesAndSubscriptionStatus(IEnumerable<ResourceDto> resourceDtos, IEnumerable<string> groupNames, HashSet<SubscriptionStatusDto> subscriptionStatuses)
        {
            // The list is copied first so the input sequence is never modified by either filter.
            var filtered = resourceDtos.ToList();

            // A null set means no filtering. An empty set keeps nothing, because Contains is then
            // false for every status.
            if (subscriptionStatuses != null)
            {
                var filter = CreateSubscriptionStatusFilter(subscriptionStatuses);
                filtered = filtered.Where(filter).ToList();
            }

            // A null group list skips trimming. The DTOs are changed in place, and the resource
            // count is unaffected.
            if (groupNames != null)
            {
                var groupManager = ServiceLocation.GetInstance<GroupManager>();
                filtered.ForEach(resource =>
                {
                    groupManager.FilterOutResourceAttributes(resource, groupNames);
                });
            }

            return filtered;
        }

        private static Func<ResourceDto, bool> CreateSubscriptionStatusFilter(HashSet<SubscriptionStatusDto> subscriptionStatuses)
        {
            Func<ResourceDto, bool> filter = (resourceDto) =>
            {
                var subscriptionStatus = resourceDto.GetSubscriptionStatus();

                // A resource without a status is always dropped when a filter is given. For
                // example, with the set {Subscribed}, a Subscribed DTO is kept and an
                // AutoSubscribed or statusless one is removed.
                return subscriptionStatus != null && subscriptionStatuses.Contains(subscriptionStatus.Value);
            };

            return filter;
        }

        private bool TryGetImageFromImageCache(string thumbprint, ImageParametersQuery queryParameters, out IImageContent image)
        {
            // Only the first-level cache is consulted. A true result with a null image means a
            // lookup already stored as having no matching image.
            return this.ImageCache.TryGetImage(thumbprint, queryParameters, out image);
        }

        private bool TryGetImageFromImageDataCache(string thumbprint, ImageParametersQuery queryParameters, out IImageContent image)
        {
            // image is cleared first so the false path returns no stale value.
            image = null;

            IImageCollection imageCollection;
            if (!this.ImageDataCache.TryGetImageData(thumbprint, out imageCollection))
            {
                return false;
            }

            // Size 0 with HasValue selects the Win32 .ico. Otherwise a null size falls back to 32,
            // so a PNG request without size asks the collection for 32 and the given depth.
            image = (queryParameters.Size == 0 && queryParameters.Size.HasValue) ?
                imageCollection.GetIco(OperatingSystemIconFormat.Win32) :
                imageCollection.GetImage(queryParameters.Format, queryParameters.Size ?? DefaultImageSize, queryParameters.Depth);

            // The result is added to the first-level cache even when null, so a repeat request for
            // a missing variant returns from the first level.
            this.ImageCache.AddImageToCache(thumbprint, queryParameters, image);

            return true;
        }

        private void UpdateImageDataCache()
        {
            // Runs under its own counter, separate from the image action's counter.
            using (new UpdateResourcesImageCacheCounter())
            {
                // make sure all the resource images are cached
                var resourcesResult = ResourceUtilities.FindResources(this.RequestWrapper);

                // A null Resources collection is treated as empty, so nothing is cached and the
                // caller's retry ends in 404.
                var resources = resourcesResult.Resources ?? Enumerable.Empty<ResourceWrapper>();
                foreach (var resource in resources)
                {
                    // use a local variable to avoid closing over iteration variable inside delegate
                    var resourceForImages = resource.Resource;

                    // Each resource is keyed by its image thumbprint, and the collection is
                    // supplied through a delegate, so ResourceImageManager runs only if the cache
                    // invokes it.
                    ImageDataCache.EnsureImageDataSet(resourceForImages.GetImageThumbprint(),
                        () =>
                        {
                            return ResourceImageManager.GetImageCollection(resourceForImages);
                        });
                }
            }
        }

        private static bool IsValidImageSize(int? size)
        {
            if (size.HasValue)
            {
                // Only the square sizes listed in AllowedIconSizes pass; values such as 0, 20 or
                // 1024 are rejected.
                return AllowedIconSizes.Contains(size.Value);
            }


            // No size means the default of 32 applies later, so the request is valid.
            return true;
        }

        private static ImageFormat FindBestImageFormat(string[] acceptTypes, out ActionResult errorResult)
        {
            errorResult = null;

            // The raw accept types are parsed into image formats in the order the helper returns
            // them.
            var imageAcceptTypes = ImageAcceptTypeHelper.GetImageAcceptTypes(acceptTypes);

            // The wildcard format is removed, so a request that names only a wildcard has nothing
            // left and receives 406.
            imageAcceptTypes = imageAcceptTypes.Where(x => x != ImageFormat.Any).ToArray();

            // Unknown is returned alongside the 406 result, and callers check errorResult before
            // using the format.
            if (imageAcceptTypes.Length == 0)
            {
                errorResult = HttpStatus(HttpStatusCode.NotAcceptable);
                return ImageFormat.Unknown;
            }

            if (Tracer.TraceInfo)
            {
                Tracer.WriteInformation("Accepted formats: {0}", ImageAcceptTypeHelper.Format(imageAcceptTypes));
            }

            // No weighting is done here; the first remaining format in the parsed order is chosen.
            // For example, vnd.ms-dds,image/png picks DDS when the helper keeps that order.
            return imageAcceptTypes[0];
        }
    }
}
