/*
 * Maps one configured gateway cluster: its name as the collection key, how long a failed callback
 * web service is skipped, its member gateways and its web service URIs. ToGatewayCluster, called
 * by GallaVikSection for each cluster, copies these into a GatewayClusterBase. Its
 * WebServiceEndpoints list keeps the order in which Entries yields the services.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

    public class GatewayClusterElement : ConfigurationElement
    {
        public const string NameAttribute = "name";

        public const string IgnoreFailedEndpointDurationAttribute = "ignoreFailedEndpointDuration";

        public const string MembersElement = "members";

        public const string WebServicesElement = "webServices";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        /// <summary>
        /// The configuration system converts the default string into a TimeSpan of one minute,
        /// which ToGatewayCluster copies into WebServiceEndpoints.IgnoreFailedEndpointDuration.
        /// </summary>
        [ConfigurationProperty(IgnoreFailedEndpointDurationAttribute, IsRequired = false, DefaultValue = "00:01:00")]
        public TimeSpan IgnoreFailedEndpointDuration
        {
            get { return (TimeSpan)this[IgnoreFailedEndpointDurationAttribute]; }
            set { this[IgnoreFailedEndpointDurationAttribute] = value; }
        }

        [ConfigurationProperty(MembersElement, IsRequired = false)]
        public GatewayMemberElementCollection Members
        {
            get { return (GatewayMemberElementCollection)this[MembersElement]; }
        }

        [ConfigurationProperty(WebServicesElement, IsRequired = false)]
        public WebServiceElementCollection WebServices
        {
            get { return (WebServiceElementCollection)this[WebServicesElement]; }
        }

        public IGatewayCluster ToGatewayCluster()
        {
            var webServices = new WebServiceEndpoints { IgnoreFailedEndpointDuration = this.IgnoreFailedEndpointDuration };
            // NextUsageTime starts at DateTime.MinValue, which lies before any real time, so every
            // endpoint counts as usable from the start.
            webServices.AddRange(this.WebServices.Entries().Select(service => new WebServiceEndpoint { WebServiceUri = service.Uri, NextUsageTime = DateTime.MinValue }));

            // ToList runs ToGatewayIdentifier for every member at once, so a malformed member
            // address makes this call throw instead of a later enumeration.
            return new GatewayClusterBase
                {
                    Name = this.Name,
                    Members = this.Members.Entries().Select(member => member.ToGatewayIdentifier()).ToList(),
                    WebServices = webServices
                };
        }
    }
}
