namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Web;
    using com.obrotro.wing.core;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Web.Route;

    /// <summary>
    /// Responsible for comparing the gateway configuration against a given request to 
    /// determine if the request came from a gateway.
    /// </summary>
    public class GatewayRequestHandler
    {
        /// <summary>
        /// Tracer for the WI gateway project
        /// </summary>
        public static readonly Tracer Tracer = Obrotro.DeliveryServices.GatewayIdentification.TraceHelper.Tracer;

        /// <summary>
        /// The gateway config which will be used for state detection
        /// </summary>
        private readonly GatewaysConfiguration gatewaysConfiguration;

        /// <summary>
        /// Gateway identification data
        /// </summary>
        private readonly List<GatewayConfiguration> gateways;

        /// <summary>
        /// This gateway detector is used to resolve the request into a gateway
        /// </summary>
        private readonly GatewayDetector gatewayDetector;

        /// <summary>
        /// Initializes a new instance of the GatewayRequestHandler class.
        /// </summary>
        /// <param name="gatewaysConfiguration">The configuration for the gateways</param>
        public GatewayRequestHandler(GatewaysConfiguration gatewaysConfiguration)
        {
            if (gatewaysConfiguration == null)
            {
                throw new ArgumentNullException("gatewaysConfiguration");
            }

            this.gatewaysConfiguration = gatewaysConfiguration;
            // Gateway data and the detector are built once from the configuration, so config
            // changes need a new handler.
            this.gateways = ToGatewayData(gatewaysConfiguration);
            this.gatewayDetector = new GatewayDetector(this.gateways, GetStoreName());
        }

        /// <summary>
        /// Given a context, tries to find the gateway given our configuration.
        /// </summary>
        /// <param name="httpContext">The http context</param>
        /// <param name="obneZoConsumer">Used to find a obrotro auth token</param>
        /// <param name="ignoreTokenStrictModeCheck">Do we ignore the fact that the config specifies to verify the token gateway against the request gateway?</param>
        /// <param name="gatewayState">Output for the gateway state</param>
        /// <returns>True if some gateway was obtained, false if there was an error</returns>
        public bool TryGetGatewayStateFromRequest(
            HttpContextBase httpContext,
            IObneZoConsumer obneZoConsumer,
            bool ignoreTokenStrictModeCheck,
            out GatewayState gatewayState)
        {
            Tracer.WriteVerbose("Detecting gateway from request.");

            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            // Detection works on a GatewayContext built from the request headers, the same shape
            // later built from the token claims so both can go through one detector.
            GatewayContext requestContext = RequestGatewayContextCreator.CreateGatewayContext(httpContext.Request);

            // The config flag RequireTokenConsistency only takes effect when the caller does not
            // ask to skip the check.
            bool performTokenStrictModeCheck = !ignoreTokenStrictModeCheck && gatewaysConfiguration.RequireTokenConsistency;
            
            var traceStatus = new TraceStatus
            {
                RequestContext = requestContext,
                PerformConsistencyCheck = performTokenStrictModeCheck,
                Gateways = GetGatewayNames()
            };

            DetectedGatewayState detectedGatewayState;
            bool status = TryGetGatewayStateFromRequestInternal(requestContext, obneZoConsumer, performTokenStrictModeCheck, traceStatus, out detectedGatewayState);

            traceStatus.ResultStatus = status;
            // TraceStatus builds its long text only when verbose tracing is on, so this call costs
            // little otherwise.
            Tracer.WriteVerbose("{0}", traceStatus);

            if (!status)
            {
                gatewayState = null;
                return false;
            }

            // Success with a null state is a valid outcome and means the request did not come
            // through a gateway.
            if (detectedGatewayState == null)
            {
                Tracer.WriteInformation("No gateway detected");
            }
            else
            {
                Tracer.WriteInformation("Detected gateway: '{0}'", detectedGatewayState.GatewayName);
            }

            gatewayState = ToGatewayState(detectedGatewayState);
            return true;
        }

        /// <summary>
        /// Takes the detected gateway data and converts it to a state.
        /// </summary>
        /// <param name="detectedGatewayState">The state to convert</param>
        /// <returns>the converted gateway state</returns>
        private GatewayState ToGatewayState(DetectedGatewayState detectedGatewayState)
        {
            if (detectedGatewayState == null)
            {
                return null;
            }

            // we need a WI gateway with our name...
            string gatewayName = detectedGatewayState.GatewayName;

            // Names are matched exactly, including case, against the configured gateways.
            com.obrotro.wi.config.GatewayConfiguration configGateway = gatewaysConfiguration.Gateways.FirstOrDefault(gw => gatewayName.Equals(gw.Name));
            if (configGateway == null)
            {
                // The detector was built from this same configuration, so a missing name points to
                // a config problem; the request is then treated as having no gateway.
                Tracer.WriteError("Gateway configuration should have entry for name '{0}'", gatewayName);
                return null;
            }

            IPAddress detectedAddress = detectedGatewayState.Address;

            // The address the request came from is used when detection found one; otherwise the
            // configured address is used.
            string hostname = detectedAddress != null ? detectedAddress.ToString() : configGateway.Address;

            // pick host and port configured if we can, otherwise first configured gateway
            HostAndPort sslProxyHost =
                configGateway.HostsAndPorts.FirstOrDefault(hp => hp.Host.Equals(detectedGatewayState.Hostname, StringComparison.OrdinalIgnoreCase))
                ?? configGateway.HostsAndPorts.FirstOrDefault();

            // When the configured gateway has no hosts and ports, SSLProxyHost ends up null.
            return new GatewayState
                {
                    Name = gatewayName,
                    Address = hostname,
                    EnableSessionReliability = configGateway.EnableSessionReliability,
                    SSLProxyHost = sslProxyHost,
                    StaGroup = configGateway.StaGroup,
                    UseTwoTickets = configGateway.UseTwoTickets
                };
        }

        /// <summary>
        /// Does all the work to get the gateway state
        /// </summary>
        /// <param name="requestContext">http request context</param>
        /// <param name="obneZoConsumer">auth consumer</param>
        /// <param name="performTokenStrictModeCheck">should we check token versus request</param>
        /// <param name="traceStatus">The status</param>
        /// <param name="detectedGatewayState">The gateway state which has been detected (if any)</param>
        /// <returns>True on no errors, false on an error (bad config)</returns>
        private bool TryGetGatewayStateFromRequestInternal(GatewayContext requestContext, IObneZoConsumer obneZoConsumer, bool performTokenStrictModeCheck, TraceStatus traceStatus, out DetectedGatewayState detectedGatewayState)
        {
            // A false result from the detector means a detection error, not merely "no gateway".
            bool detectedGatewayResult = gatewayDetector.TryDetectGateway(requestContext, out detectedGatewayState);

            // Recorded before any early return, so the trace shows what the request matched even
            // on failure.
            traceStatus.RequestDetectedGateway = detectedGatewayState;
            if (!detectedGatewayResult)
            {
                return false;
            }

            if (!performTokenStrictModeCheck)
            {
                return true;
            }

            // we want to look at strict mode checking...

            // have we a mismatch between the config (which says we're behind a gateway)
            // and the request (which doesn't match to a gateway)
            if (detectedGatewayState == null && !string.IsNullOrEmpty(requestContext.ObrotroGateway))
            {
                // The request carries a gateway header but matches no configured gateway, which
                // strict mode rejects.
                return false;
            }

            // extract token data (if there is any...)
            GatewayContext tokenContext = CreateContextFromClaims(obneZoConsumer.ClaimsPrincipal);

            traceStatus.TokenContext = tokenContext;
            DetectedGatewayState tokenDetectedGatewayState = null;

            bool gatewayTokenDetectionFailed = false;
            if (tokenContext != null)
            {
                // The result is inverted, so true here means detection from the token failed.
                gatewayTokenDetectionFailed = !gatewayDetector.TryDetectGatewayNoLogging(tokenContext, out tokenDetectedGatewayState);
            }

            traceStatus.TokenDetectedGateway = tokenDetectedGatewayState;

            if (gatewayTokenDetectionFailed)
            {
                // A token whose gateway evidence cannot be resolved counts as an inconsistency and
                // is logged the same way.
                LogTokenClaimsInconsistent(requestContext, tokenContext);

                return false;
            }

            // A token with no gateway claims gives a null token state, which only passes when the
            // request also had no gateway.
            if (!GatewaysConsistent(detectedGatewayState, tokenDetectedGatewayState))
            {
                LogTokenClaimsInconsistent(requestContext, tokenContext);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts from the WI version of the gateway configuration to the data we need to store.
        /// </summary>
        /// <param name="gatewaysConfiguration">The data to convert</param>
        /// <returns>a list of gateways, or empty list if there were no gateways given</returns>
        private static List<GatewayConfiguration> ToGatewayData(GatewaysConfiguration gatewaysConfiguration)
        {
            return gatewaysConfiguration.Gateways.Select(ToGatewayData).ToList();
        }

        /// <summary>
        /// Converts from the WI version of the gateway configuration to the data we need to store.
        /// </summary>
        /// <param name="gatewaysConfiguration">The data to convert</param>
        /// <returns>the gateway identification data for the given gateway</returns>
        private static GatewayConfiguration ToGatewayData(com.obrotro.wi.config.GatewayConfiguration gatewaysConfiguration)
        {
            // A null or unparsable configured address gives no address identifier, so the gateway
            // is then known only by its hostnames.
            List<IPAddress> configuredAddresses = new[] {gatewaysConfiguration.Address}.SelectIgnoringNulls(HostnameUtilities.ParseIpAddress).ToList();
            // Hosts are deduplicated, so several ports on one host yield one identifier.
            List<string> configuredHostnames = gatewaysConfiguration.HostsAndPorts.Select(hp => hp.Host).Distinct().ToList();

            GatewayIdentifier[] gatewayIdentifiers;

            // this should be a common case
            if (configuredHostnames.Count == 1 && configuredAddresses.Count == 1)
            {
                // With exactly one host and one address, both go into one identifier. This is
                // stricter than the separate identifiers below, which match on either value alone.
                gatewayIdentifiers = new[] {new GatewayIdentifier {Name = configuredHostnames[0], Address = configuredAddresses[0]}};
            }
            else
            {
                // for each address key, and each hostname, create a new identification context
                gatewayIdentifiers = configuredAddresses
                    .Select(address => new GatewayIdentifier {Address = address})
                    .Concat(configuredHostnames.Select(name => new GatewayIdentifier {Name = name}))
                    .ToArray();
            }

            return new GatewayConfiguration(gatewaysConfiguration.Name, gatewayIdentifiers);
        }

        /// <summary>
        /// Creates a context given the claims which have been parsed
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal</param>
        /// <returns>A context, or null if there were none</returns>
        private static GatewayContext CreateContextFromClaims(IClaimsPrincipal claimsPrincipal)
        {
            var claims = claimsPrincipal.Claims;
            // Only the first access-gateway claim is used; any more are ignored.
            var gatewayClaim = Obrotro.DeliveryServices.Security.Claims.Claim.FindClaims(claims, "uri:obrotro.deliveryservices.claim.accessGateway").FirstOrDefault();

            GatewayEvidence gatewayEvidence = Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway.GatewayClaim.GatewayEvidence(gatewayClaim);
            if (gatewayEvidence == null)
            {
                Tracer.WriteVerbose("Token contains no gateway claims");
                return null;
            }

            return new GatewayContext
            {
                ObrotroVia = gatewayEvidence.GatewayHeader,
                ObrotroViaVip = gatewayEvidence.GatewayVipHeader,
                ForwardedFor = gatewayEvidence.XforwardedForHeader,
                RemoteAddress = gatewayEvidence.RemoteServer
            };
        }

        /// <summary>
        /// Compares two gateways (the one in the request, the one in the token)
        /// </summary>
        /// <param name="requestGateway">The request gateway</param>
        /// <param name="tokenGateway">The token gateway</param>
        /// <returns>true if they're consistent</returns>
        private bool GatewaysConsistent(DetectedGatewayState requestGateway, DetectedGatewayState tokenGateway)
        {
            // neither gateway
            if (requestGateway == null && tokenGateway == null)
            {
                return true;
            }

            // either gateway
            if (requestGateway == null || tokenGateway == null)
            {
                // Exactly one side has a gateway, so the request and the token disagree.
                return false;
            }

            // both gateways

            // gateways have same name
            if (!Equals(requestGateway.GatewayName, tokenGateway.GatewayName))
            {
                Tracer.WriteError("Detected gateway mismatch on name: '{0}' and '{1}'", requestGateway.GatewayName, tokenGateway.GatewayName);
                return false;
            }

            // Name, hostname and address must all match. The first difference is logged and
            // decides the result.
            if (!Equals(requestGateway.Hostname, tokenGateway.Hostname))
            {
                Tracer.WriteError("Detected gateway mismatch on hostname: {0} and {1}", requestGateway.Hostname, tokenGateway.Hostname);
                return false;
            }

            if (!Equals(requestGateway.Address, tokenGateway.Address))
            {
                Tracer.WriteError("Detected gateway mismatch on address: {0} and {1}", requestGateway.Address, tokenGateway.Address);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Logs the match failure
        /// </summary>
        /// <param name="requestContext">http context</param>
        /// <param name="tokenContext">token context</param>
        private void LogTokenClaimsInconsistent(GatewayContext requestContext, GatewayContext tokenContext)
        {
            string[] gatewayNames = GetGatewayNames();

            ResourcesLogger.LogTokenClaimsInconsistent(GetStoreName(), gatewayNames, requestContext, tokenContext);
        }

        /// <summary>
        /// Gets the store name
        /// </summary>
        /// <returns>Store name (Or '?' if not determinable)</returns>
        private static string GetStoreName()
        {
            // A "?" placeholder keeps the detector and the log working when the service name
            // cannot be found.
            return RoutingHelper.GetServiceName() ?? "?";
        }

        /// <summary>
        /// Gets the known gateway names
        /// </summary>
        /// <returns>Known gateway names</returns>
        private string[] GetGatewayNames()
        {           
            // A missing or empty list gives an empty array, and unnamed gateways show as "?".
            return this.gateways.IsNullOrEmpty() 
                ? new string[0] 
                : gateways.Select(gw => gw.GatewayName ?? "?").ToArray();
        }

        /// <summary>
        /// Tracer info class
        /// </summary>
        private class TraceStatus
        {
            /// <summary>
            /// Gets or sets the names of the gateways
            /// </summary>
            public string[] Gateways { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether we do a gateway consistency check
            /// </summary>
            public bool? PerformConsistencyCheck { get; set; }

            /// <summary>
            /// Gets or sets the request context (obtained from the request)
            /// </summary>
            public GatewayContext RequestContext { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether we detect a gateway from the request context
            /// </summary>
            public DetectedGatewayState RequestDetectedGateway { get; set; }

            /// <summary>
            /// Gets or sets a gateway context from the token
            /// </summary>
            public GatewayContext TokenContext { get; set; }

            /// <summary>
            /// Gets or sets the detected gateway from the token (will be null if no token, or no gateway in the token was detected)
            /// </summary>
            public DetectedGatewayState TokenDetectedGateway { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether or not the result of gateway detection worked
            /// </summary>
            public bool ResultStatus { get; set; }

            /// <summary>
            /// ToString.
            /// </summary>
            /// <returns>A human readable to string</returns>
            public override string ToString()
            {
                // only create... if verbose logging is enabled!
                if (!Tracer.TraceVerbose)
                {
                    return "Verbose Tracing is off";
                }

                string state = string.Format("Gateway found: '{0}', status code: '{1}'.\r\n", GetGatewayString(RequestDetectedGateway), ResultStatus);

                string request = string.Format("Request data: \r\n{0}\r\n\tPerformConsistencyCheck={1}\r\n\tIdentified Gateway={2}\r\n", GetContextString(RequestContext), PerformConsistencyCheck, GetGatewayString(RequestDetectedGateway));

                string token = string.Format("Token data: \r\n{0}\r\n\tIdentified Gateway={1}", GetContextString(TokenContext), GetGatewayString(TokenDetectedGateway));

                // PerformConsistencyCheck is the effective flag after the caller's override, so it
                // can read false even when the config requires consistency.
                string config = string.Format("Configuration data:\r\n\tRequireTokenConsistency={0}\r\n\tGateways:\r\n\t{1}", PerformConsistencyCheck, Gateways.ToArrayString());

                return state + request + token + config;
            }

            /// <summary>
            /// Gets the gateway string
            /// </summary>
            /// <param name="gatewayState">gateway data</param>
            /// <returns>gateway string</returns>
            private string GetGatewayString(DetectedGatewayState gatewayState)
            {
                return gatewayState != null ? gatewayState.GatewayName : "(none)";
            }

            /// <summary>
            /// Gets the gateway context as a string
            /// </summary>
            /// <param name="context">context</param>
            /// <returns>user friendly string</returns>
            private string GetContextString(GatewayContext context)
            {
                // A null context prints as an empty GatewayContext, so a missing token still gives
                // readable output.
                return (context ?? new GatewayContext()).ToString();
            }
        }
    }
}
