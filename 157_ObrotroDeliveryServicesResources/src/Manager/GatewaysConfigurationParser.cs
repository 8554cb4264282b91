/*
 * Reads the gateways configuration section and turns each gateway element into a
 * GatewayConfiguration, gathered into one GatewaysConfiguration together with the section's
 * RequireTokenConsistency flag. Create gets the section from the base class, maps each entry
 * through ToGatewayConfiguration, and drops the nulls returned for gateways that have no hosts.
 * ToStaGroup is public and static, and OptimalGatewaysForFarmsConfigurationParser reuses it, so
 * both parsers build STA groups the same way.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using com.obrotro.wi.config;
using com.obrotro.wing.config;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    /// <summary>
    /// A parser to read gateways configuration settings.
    /// </summary>
    public class GatewaysConfigurationParser
        : AbstractBaseConfigurationParser<GatewaysConfigurationSection>
    {
        /// <summary>
        /// The default section name
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/resourcesGateways";

        public GatewaysConfigurationParser()
            : base(DefaultSectionName)
        {
        }

        /// <summary>
        /// Creates the gateways settings.
        /// </summary>
        /// <returns></returns>
        public GatewaysConfiguration Create()
        {
            // The base class throws ConfigurationErrorsException when the section is missing or of
            // the wrong type, so the code below never sees a null section.
            var section = GetConfigurationSection();
            var gateways = new GatewaysConfiguration
                           {
                               RequireTokenConsistency = section.RequireTokenConsistency
                           };
            // Hostless gateways are skipped rather than rejected. If every entry lacks hosts, the
            // result is an empty Gateways list, not an error.
            gateways.Gateways.AddRange(
                section.Gateways.Entries().Select(ToGatewayConfiguration).Where(gw => gw != null));

            return gateways;
        }

        /// <summary>
        /// Returns null only when no host and port could be parsed, and the caller filters that
        /// null out. A gateway with hosts but no STA URLs is still returned.
        /// </summary>
        private static GatewayConfiguration ToGatewayConfiguration(GatewayElement gatewayElement)
        {
            var hostAndPorts = HostAndPortParser.Parse(gatewayElement.Hostnames.Values);
            if (hostAndPorts.IsNullOrEmpty())
            {
                TraceHelper.Tracer.WriteWarning("Gateway '{0}' has no hosts, ignoring.", gatewayElement.Name);
                return null; // No hosts? Ignore!
            }

            // An empty address becomes null, so consumers check a single "no address" value.
            var address = !string.IsNullOrEmpty(gatewayElement.Address) ? gatewayElement.Address : null;

            var staGroup = ToStaGroup(gatewayElement);
            // Missing STA URLs only produce a warning. Unlike the hostless case, the gateway is
            // kept.
            if (staGroup.StaURLs.IsNullOrEmpty())
            {
                TraceHelper.Tracer.WriteWarning("Gateway '{0}' has no STA URLs, ignoring.", gatewayElement.Name);
            }

            return new GatewayConfiguration
                   {
                       Name = gatewayElement.Name,
                       Address = address,
                       HostsAndPorts = hostAndPorts,
                       StaGroup = staGroup,
                       EnableSessionReliability = gatewayElement.EnableSessionReliability,
                       UseTwoTickets = gatewayElement.UseTwoTickets
                   };
        }

        /// <summary>
        /// Copies the load-balancing and bypass settings, then appends the configured STA URLs in
        /// the order the element yields them.
        /// </summary>
        public static STAGroup ToStaGroup(GatewayElement gatewayElement)
        {
            var sta = new STAGroup
                      {
                          UseLoadBalancing = gatewayElement.StasUseLoadBalancing,
                          BypassDuration = gatewayElement.StasBypassDuration
                      };
            sta.StaURLs.AddRange(gatewayElement.StaUrls.Values);
            return sta;
        }
    }
}
