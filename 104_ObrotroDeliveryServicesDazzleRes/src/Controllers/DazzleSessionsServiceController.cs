using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Security.ObneZo;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers {
    /// <summary>
    /// Session controller MVC implementation.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class DazzleSessionsServiceController : BaseMvcController, IRequestWrapperConsumer, IRouteResolverHolder, IGatewayStateHolder {
        /// <summary>
        /// Name of the controller (as used by the route).
        /// </summary>
        private const string ControllerName = "DazzleSessionsService";

        /// <summary>
        /// Name of the launch session action (as used by the route).
        /// </summary>
        private const string LaunchSessionAction = "LaunchSession";

        /// <summary>
        /// Initializes a new instance of the <see cref="DazzleSessionsServiceController"/> class.
        /// </summary>
        public DazzleSessionsServiceController() {
            // Captured once per controller instance and later passed to the ICA launch, so every
            // launch from this request shares one timestamp.
            CreatedTime = SystemTime.Now;
        }

        /// <summary>
        /// Time created
        /// </summary>
        public DateTime CreatedTime { get; private set; }

        /// <summary>
        /// Request wrapper for wing farm calls
        /// </summary>
        public IRequestWrapper RequestWrapper { get; set; }

        /// <summary>
        /// Gets and Sets the route resolver
        /// </summary>
        public IRouteResolver RouteResolver { get; set; }

        /// <summary>
        /// State of the gateway being used in the request.
        /// </summary>
        public GatewayState GatewayState { get; set; }

        /// <summary>
        /// Initializes the request.
        /// </summary>
        /// <param name="requestContext">Context of request.</param>
        protected override void Initialize(System.Web.Routing.RequestContext requestContext) {
            // The base initialisation must run first so the request context is fully set up before
            // the resolver is built from it.
            base.Initialize(requestContext);
            // A new resolver is created per request because launch URLs must be absolute for this
            // request's host. Both session listing and launch result conversion depend on it.
            RouteResolver = new MvcAbsoluteRouteResolver(requestContext);
        }

        /// <summary>
        /// List sessions post request handler.
        /// </summary>
        /// <param name="sessionParameters">DTO containing session parameters.</param>
        /// <returns>
        /// Action result from
        /// <see cref="BaseMvcController.BaseMvcView(System.Object, System.String[])" />
        /// object passed.
        /// </returns>
        [ControllerExceptionHandler(Order = 7)]
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [ClaimsAuthRequired(new string[0], Order = 2)]
        [GatewayFilter(Order = 3)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.sessionparams+xml" }, Order = 4)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.sessionstate+xml" }, Order = 5)]
        [RequestWrapperController(Order = 6)]
        public ActionResult ListSessions([ModelBinder(typeof(XmlPostedDataModelBinder))] SessionParametersDto sessionParameters) {
            // A missing body or ClientName is rejected. Listing also refuses any request that
            // carries tickets, whereas disconnect and log off accept them.
            if (sessionParameters == null || sessionParameters.ClientName == null || !CollectionUtils.IsNullOrEmpty(sessionParameters.Tickets)) {
                return BadRequest();
            }

            // The counter covers only the farm lookup and serialisation. Rejected requests above
            // return before it starts.
            using (new ListSessionsBodyCounter()) {
                // Client device details must be on the wrapper before the farm is queried, so this
                // comes before FindSessions.
                RequestWrapper.SetClientDeviceInfo(sessionParameters);

                var originalModel = ConvertToModel(sessionParameters);
                // ClientName is used only by SetClientDeviceInfo above. The model built here
                // carries just the flags and tickets.
                var model = FindSessions(originalModel);
                var result = SessionControllerUtilities.ConvertToDto(model);
                return Xml(result, "application/vnd.obrotro.sessionstate+xml");
            }
        }

        /// <summary>
        /// Finds the sessions.
        /// </summary>
        /// <param name="sessionParams">The sessionParams to use to find sessions</param>
        /// <returns>
        /// The collection of sessions found for the user who is logged in to the gateway
        /// </returns>
        private SessionState FindSessions(SessionParameters sessionParams) {
            try {
                // Each farm session found is turned into a display Session by the callback below.
                return SessionUtilities.FindSessions(RequestWrapper, sessionParams, ConvertSessionResourceWrapperToSession);
            } catch (FarmUnavailableException) {
                //  A farm was not available. 
                return new SessionState {
                    EnumerationType = EnumerationType.Adhoc
                };
            }
        }

        /// <summary>
        /// Converts a resourceWrapper to a session object for display in atom output
        /// </summary>
        /// <param name="resourceWrapper">The resource wrapper.</param>
        /// <returns>A <see cref="Session"/></returns>
        private Session ConvertSessionResourceWrapperToSession(SessionResourceWrapper resourceWrapper) {
            // Ids leave this service sanitised. The same value is put in the launch URL, and
            // LaunchSession turns it back with GetRawId.
            var id = IdSanitiser.GetSanitisedId(resourceWrapper.Id);
            // A resource with no source id yields an empty InitialApp rather than null.
            var resource = resourceWrapper.Resource.GetIdAtSource() ?? string.Empty;

            var session = new Session {
                Id = id,
                ServerType = resourceWrapper.ServerType,
                InitialApp = resource,
                InitialAppResourceAggregated = resourceWrapper.InitialAppResourceAggregated,
                InitialAppResourceId = resourceWrapper.InitialAppResourceId,
                PublisherName = resourceWrapper.PublisherName,
            };

            // A null ClientTypes list is treated as empty, so such a session gets no launch URL.
            var clientTypes = resourceWrapper.ClientTypes ?? new string[0];
            // Only sessions that support ICA 3.0 are given a LaunchIcaUrl. Others are listed but
            // cannot be reconnected through this controller.
            if (clientTypes.Contains(ClientTypes.Ica30)) {
                var routeValues = new System.Web.Routing.RouteValueDictionary() {
                    {RouteValueUtilities.ControllerKey, ControllerName},
                    {RouteValueUtilities.ActionKey, LaunchSessionAction},
                    {"sessionId",id},
                };
                // Resolves to the LaunchSession action of this controller, with the sanitised id
                // as the sessionId route value.
                session.LaunchIcaUrl = RouteResolver.ResolveRoute(routeValues, null);
            }

            return session;
        }

        /// <summary>
        /// Finds the session by id.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="sessionParams">The session params.</param>
        /// <returns>
        /// The collection of sessions found for the user who is logged in to the gateway
        /// </returns>
        private ResourceWrapper FindSessionById(string sessionId, SessionParameters sessionParams) {
            // A null id is a programming error here, not a bad request. LaunchSession has already
            // turned an empty id into a 400.
            if (sessionId == null) {
                throw new ArgumentNullException("sessionId");
            }

            // Returns null both when the id is not among the user's sessions and when a farm is
            // unavailable, so callers cannot tell the two apart.
            try {
                return SessionUtilities.FindSessionById(RequestWrapper, sessionId, sessionParams);
            } catch (FarmUnavailableException) {
                //  Farm not available.
                return null;
            }
        }

        /// <summary>
        /// Disconnects the sessions.
        /// </summary>
        /// <param name="sessionParams">The sessionParams to use to find sessions</param>
        /// <returns>
        /// The status of the logoff operation
        /// </returns>
        private SessionResult DisconnectSessions(SessionParameters sessionParams) {
            // A null model is a programming error here. Public actions reject a null DTO before
            // calling this.
            if (sessionParams == null) {
                throw new ArgumentNullException("sessionParams");
            }

            // When a farm is unavailable the result is reported as Timeout instead of raising an
            // error.
            try {
                return SessionUtilities.DisconnectSessions(RequestWrapper, sessionParams);
            } catch (FarmUnavailableException) {
                //  Farm not available.
                return new SessionResult {
                    Status = SessionResultStatus.Timeout
                };
            }
        }

        /// <summary>
        /// Logs off the sessions.
        /// </summary>
        /// <param name="sessionParams">The sessionParams to use to find sessions</param>
        /// <returns>
        /// The status of the logoff operation
        /// </returns>
        private SessionResult LogOffSessions(SessionParameters sessionParams) {
            if (sessionParams == null) {
                throw new ArgumentNullException("sessionParams");
            }

            // This mirrors DisconnectSessions: an unavailable farm is reported as Timeout.
            try {
                return SessionUtilities.LogOffSessions(RequestWrapper, sessionParams);
            } catch (FarmUnavailableException) {
                //  Farm not available.
                return new SessionResult {
                    Status = SessionResultStatus.Timeout
                };
            }
        }

        /// <summary>
        /// Converts to model.
        /// </summary>
        /// <param name="sessionParametersDto">The session parameters DTO.</param>
        /// <returns>
        /// Model object based on DTO passed.
        /// </returns>
        private static SessionParameters ConvertToModel(SessionParametersDto sessionParametersDto) {
            // Tickets are passed through ParseValidTicketValues, so the model holds only what that
            // parser accepts, not the raw DTO values.
            var tih = new TicketIntegrityHelper(null);
            return new SessionParameters {
                                             IncludeActiveSessions = sessionParametersDto.IncludeActiveSessions,
                                             Tickets = tih.ParseValidTicketValues(sessionParametersDto.Tickets),
                                             AppSessionsOnly = sessionParametersDto.AppSessionsOnly,
                                         };
        }

        /// <summary>
        /// Launches the session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="launchParameters">The launch parameters.</param>
        /// <returns>Launch data.</returns>
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.launchdata+xml" }, Order = 5)]
        [ControllerExceptionHandler(Order = 7)]
        [ClaimsAuthRequired(new string[0], Order = 2)]
        [GatewayFilter(Order = 3)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.launchparams+xml" }, Order = 4)]
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [RequestWrapperController(Order = 6)]
        public ActionResult LaunchSession(
            string sessionId,
            [ModelBinder(typeof(XmlPostedDataModelBinder))] LaunchParametersDto launchParameters
            ) {
            // The launch body is checked first. A missing body is a 400 even if the session id is
            // valid.
            if (launchParameters == null) {
                return BadRequest();
            }

            // Reverses the sanitising applied when sessions were listed. An id that does not
            // decode comes back null or empty.
            sessionId = IdSanitiser.GetRawId(sessionId);

            // A malformed id is rejected before any farm call is made.
            if (string.IsNullOrEmpty(sessionId)) {
                Tracer.WriteInformation("Invalid format session id requested: {0}", sessionId);
                return BadRequest();
            }

            ActionResult errorResult;
            // Parsing reports a failure through errorResult. When it is set, that result is returned
            // as-is and no launch is attempted.
            var launchSettings = LaunchControllerUtilities.ParseLaunchParameters(launchParameters, out errorResult);
            if (errorResult != null) {
                return errorResult;
            }
            // Launch device details are set before the session lookup, so the farm query and the
            // launch both use them.
            RequestWrapper.SetLaunchClientDeviceInfo(launchParameters);

            //  Need to check the session is still valid, which is done by looking up all the user's active sessions.
            //  This will also check the user is authorized to be connected to the session.
            var originalSessionParams = new SessionParameters {
                IncludeActiveSessions = true,                
            };
            // Only IncludeActiveSessions is set, so the lookup covers all of the user's active
            // sessions, with no ticket or app filter.
            var resourceWrapper = FindSessionById(sessionId, originalSessionParams);
            // An unknown id, a session the user does not own, and an unavailable farm all give 404
            // here.
            if (resourceWrapper == null) {
                Tracer.WriteWarning("LaunchSession request with missing/unauthorised session id");
                return NotFound();
            }
            // The gateway is attached only when the request came through one. Direct requests
            // leave the wrapper unchanged.
            if (GatewayState != null) {
                // This must happen before IcaLaunch so the launch data is built for the gateway
                // route.
                RequestWrapper.SetGateway(GatewayState);
            }
            // The launch uses the resource of the session that was found, not anything from the
            // request body.
            var launchResult = LaunchUtilities.IcaLaunch(RequestWrapper, resourceWrapper.Resource, launchSettings, CreatedTime);
            // The route resolver and controller name are passed so any URLs in the launch data
            // point back to this controller.
            var launchResultDto = LaunchControllerUtilities.ConvertToDto(RouteResolver, ControllerName, launchResult);
            return Xml(launchResultDto, "application/vnd.obrotro.launchdata+xml");
        }

        /// <summary>
        /// Disconnects all sessions for the user based on the parameters (clientName, initialApp)
        /// </summary>
        /// <param name="sessionParametersDto">The session parameters DTO.</param>
        /// <returns>
        /// Model for response, derived from DTO passed.
        /// </returns>
        [ControllerExceptionHandler(Order = 7)]
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.sessionresults+xml" }, Order = 5)]
        [RequestWrapperController(Order = 6)]
        [EncodingFilter(Order = 1)]
        [ClaimsAuthRequired(new string[0], Order = 2)]
        [GatewayFilter(Order = 3)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.sessionparams+xml" }, Order = 4)]
        public ActionResult DisconnectSessions([ModelBinder(typeof(XmlPostedDataModelBinder))] SessionParametersDto sessionParametersDto) {
            // Unlike listing, tickets are allowed here and become part of the model that selects
            // which sessions to disconnect.
            if (sessionParametersDto == null || sessionParametersDto.ClientName == null) {
                return BadRequest();
            }

            RequestWrapper.SetClientDeviceInfo(sessionParametersDto);

            var originalModel = ConvertToModel(sessionParametersDto);
            // An unavailable farm gives a Timeout status, not an error response.
            var model = DisconnectSessions(originalModel);
            var result = SessionControllerUtilities.ConvertToDto(model);
            return Xml(result, "application/vnd.obrotro.sessionresults+xml");
        }

        /// <summary>
        /// Logs off all sessions for the user based on the parameters (clientName, initialApp)
        /// </summary>
        /// <param name="sessionParametersDto">The session parameters DTO.</param>
        /// <returns>
        /// The result of the logoff operation
        /// </returns>
        [ControllerExceptionHandler(Order = 7)]
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.sessionresults+xml" }, Order = 5)]
        [RequestWrapperController(Order = 6)]
        [EncodingFilter(Order = 1)]
        [ClaimsAuthRequired(new string[0], Order = 2)]
        [GatewayFilter(Order = 3)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.sessionparams+xml" }, Order = 4)]
        public ActionResult LogOffSessions([ModelBinder(typeof(XmlPostedDataModelBinder))] SessionParametersDto sessionParametersDto) {
            // The validation is the same as for disconnect: a body and ClientName are required,
            // and tickets are allowed.
            if (sessionParametersDto == null || sessionParametersDto.ClientName == null) {
                return BadRequest();
            }

            RequestWrapper.SetClientDeviceInfo(sessionParametersDto);

            var originalModel = ConvertToModel(sessionParametersDto);
            // An unavailable farm gives a Timeout status, not an error response.
            var model = LogOffSessions(originalModel);
            var result = SessionControllerUtilities.ConvertToDto(model);
            return Xml(result, "application/vnd.obrotro.sessionresults+xml");
        }

        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;
    }
}
