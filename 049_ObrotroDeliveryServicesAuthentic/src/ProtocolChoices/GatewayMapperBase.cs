namespace Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices
{
    using System;
    using System.Linq;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.GatewayIdentification;

    /// <summary>
    /// The gateway mapper base.
    /// </summary>
    public class GatewayMapperBase : IGatewayMapper
    {
        /// <summary>
        /// The AG supplied gateway header name.
        /// </summary>
        public static readonly string AgSuppliedGatewayHeaderName = GatewayHttpConstants.XObrotroViaHeaderName;

        /// <summary>
        /// The AG supplied gateway vip header name.
        /// </summary>
        public static readonly string AgSuppliedGatewayVipHeaderName = GatewayHttpConstants.XObrotroViaVipHeaderName;

        /// <summary>
        /// The client supplied gateway header name.
        /// </summary>
        public static readonly string ClientSuppliedGatewayHeaderName = GatewayHttpConstants.XObrotroGatewayHeaderName;

        /// <summary>
        /// The forwarded for header name.
        /// </summary>
        public static readonly string ForwardedForHeaderName = GatewayHttpConstants.XForwardedForHeaderName;

        public const string RemoteAddressServerVariableName = "REMOTE_ADDR";

        /// <summary>
        /// The ag basic settings.
        /// </summary>
        private readonly IGallaVikSettings AgBasicSettings;

        /// <summary>
        /// The gateway detector.
        /// </summary>
        private readonly GatewayDetector gatewayDetector;

        /// <summary>
        /// Initializes a new instance of the <see cref="GatewayMapperBase"/> class. 
        /// Initializes a new instance of the GatewayMapperBase class.
        /// </summary>
        /// <param name="settings">
        /// The settings. 
        /// </param>
        public GatewayMapperBase(IGallaVikSettings settings, string serviceName = null)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.AgBasicSettings = settings;
            // With no clusters configured there is no detector, and FindGateway then returns null
            // for every request instead of throwing. A null service name is passed on as an empty
            // string.
            this.gatewayDetector = this.AgBasicSettings == null || this.AgBasicSettings.Clusters.IsNullOrEmpty()
                                       ? null
                                       : new GatewayDetector(
                                           this.AgBasicSettings.Clusters.Values.Select(ToGatewayConfiguration).ToList(),
                                           serviceName ?? string.Empty);
        }

        /// <summary>
        /// Find the cluster which the request originated from.
        /// Inspects the HTTP headers, whitelist gateways and remote addresses to determine the origin of the authentication request.
        /// </summary>
        /// <param name="request">
        /// The request. 
        /// </param>
        /// <returns>
        /// The <see cref="AccessGateway"/>. 
        /// </returns>
        public virtual AccessGateway FindGateway(HttpRequestBase request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Null here means no clusters are configured, so no request can match.
            if (this.gatewayDetector == null)
            {
                return null;
            }

            var gatewayContext = RequestGatewayContextCreator.CreateGatewayContext(request);
            DetectedGatewayState identifiedGateway;
            // A failed detection is thrown as an untrusted gateway. A successful detection with no
            // gateway returns null instead, so callers must handle both outcomes.
            if (!this.gatewayDetector.TryDetectGateway(gatewayContext, out identifiedGateway))
            {
                // The exception carries the context's ObrotroGateway value for reporting.
                throw new GatewayNotTrustedException(gatewayContext.ObrotroGateway);
            }

            if (identifiedGateway != null)
            {
                return this.ToAccessGateway(gatewayContext, identifiedGateway);
            }

            return null;
        }

        private AccessGateway ToAccessGateway(GatewayContext gatewayContext, DetectedGatewayState identifiedGateway)
        {
            var clusterName = identifiedGateway.GatewayName;
            // The detector was built from the cluster names, so this lookup relies on each cluster
            // being stored under its own Name.
            var foundCluster = this.AgBasicSettings.Clusters[clusterName];
                
            return new AccessGateway
            {
                Cluster = clusterName,
                Evidence = ToGatewayEvidence(gatewayContext),
                Identifier = new GatewayIdentifierBase
                    { 
                        Address = identifiedGateway.Address, 
                        Name = identifiedGateway.Hostname
                    },
                WebServices = foundCluster.WebServices
            };
        }

        /// <summary>
        /// The evidence keeps the raw header and address values the detection was based on.
        /// </summary>
        private static GatewayEvidence ToGatewayEvidence(GatewayContext gatewayContext)
        {
            return new GatewayEvidence
                {
                    GatewayHeader = gatewayContext.ObrotroVia,
                    GatewayVipHeader = gatewayContext.ObrotroViaVip,
                    RemoteServer = gatewayContext.RemoteAddress,
                    XforwardedForHeader = gatewayContext.ForwardedFor
                };
        }

        /// <summary>
        /// Each cluster becomes one gateway configuration named after the cluster, holding its
        /// members' names and addresses.
        /// </summary>
        private static GatewayConfiguration ToGatewayConfiguration(IGatewayCluster cluster)
        {
            var gatewayConfiguration = new GatewayConfiguration(cluster.Name, cluster.Members.Select(ToGatewayIdentifier).ToArray());
            return gatewayConfiguration;
        }

        private static GatewayIdentifier ToGatewayIdentifier(IGatewayIdentifier identifier)
        {
            return new GatewayIdentifier { Name = identifier.Name, Address = identifier.Address };
        }
    }
}
