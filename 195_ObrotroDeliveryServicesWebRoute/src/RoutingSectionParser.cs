/*
 * Builds a RoutingConfiguration from a routing section named by SectionName or the default name,
 * copying its host URL and service name and merging internal and external endpoints into one list.
 * Skipped internal entries reported by the helper become warnings, while a missing section or a
 * repeated endpoint id is logged and raised as a ConfigurationErrorsException.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Web.Route
{
    public class RoutingSectionParser
    {
        private static readonly Tracer tracer = EndpointsTraceHelper.Tracer;

        public string SectionName { get; set; }

        public RoutingConfiguration CreateRoutingConfiguration()
        {
            string sectionName = string.IsNullOrEmpty(SectionName) ? RoutingSection.DefaultSectionName : SectionName;
            var routingSection = GetRoutingSection(sectionName);

            // ServiceName is never null in the result because a null value becomes an empty
            // string, while HostBaseUrl is copied as is and may be null.
            var routingConfigurations = new RoutingConfiguration
            {
                HostBaseUrl = routingSection.HostBaseUrl,
                ServiceName = routingSection.ServiceName ?? string.Empty,
                Endpoints = GetEndpoints(routingSection)
            };
            return routingConfigurations;
        }

        private static List<EndpointRoute> GetEndpoints(RoutingSection routingSection)
        {
            // Internal endpoints come first, then external ones, and ToList evaluates both
            // sequences once so the duplicate check and the returned list see the same items.
            var endpoints =
                GetInternalEndpoints().Concat(GetExternalEndpoints(routingSection)).ToList();

            var duplicateEndpointIds =
                endpoints.Select(endpoint => endpoint.Id).Duplicates().ToArray();
            // Each duplicated id is traced, logged on its own, and then listed together in the
            // exception message, so no configuration is built when any id repeats.
            if (duplicateEndpointIds.Length > 0)
            {
                tracer.WriteError("GetEndpoints: duplicate endpointIds: {0}.", duplicateEndpointIds.ToArrayString());
                foreach (var duplicate in duplicateEndpointIds)
                {
                    EndpointsLogger.LogMultipleEndpointsForId(duplicate);    
                }
                throw new ConfigurationErrorsException(EndpointsLocaliser.MultipleEndpointsForIds(duplicateEndpointIds));
            }

            return endpoints;
        }

        private static IEnumerable<EndpointRoute> GetInternalEndpoints()
        {
            InvalidEndpointsState state;
            var internalEndpoints = InternalEndpointsHelper.GetInternalEndpoints(out state);
            // The helper reports skipped entries through the out state, and each non-zero count
            // gives one trace warning with the count and one logged warning without it.
            if (state.EmptyEndpointCount > 0)
            {
                tracer.WriteWarning("GetInternalEndpoints: {0} route(s) with empty endpoint ids, routes ignored.", state.EmptyEndpointCount);
                EndpointsLogger.LogEmptyEndpointIdIgnoredWarning();
            }
            if (state.CapabilitiesWithoutEndpointCount > 0)
            {
                tracer.WriteWarning("GetInternalEndpoints: {0} route(s) with capabilities but no endpoint id, routes ignored.", state.CapabilitiesWithoutEndpointCount );
                EndpointsLogger.LogIgnoringProtocolsWithNoEndpointIdWarning();
            }
            return internalEndpoints;
        }

        private static IEnumerable<EndpointRoute> GetExternalEndpoints(RoutingSection routingSection)
        {
            return ExternalEndpointsHelper.GetExternalEndpoints(routingSection);
        }

        private static RoutingSection GetRoutingSection(string sectionName)
        {
            // The as cast yields null for a null result or for a section of another type, and both
            // take the error path below.
            var webRoutingSection = ConfigurationUtil.GetSection(sectionName) as RoutingSection;
            if (webRoutingSection == null)
            {
                RoutingLogger.LogMissingOrInvalidRoutingConfigurationError(sectionName);
                throw new ConfigurationErrorsException(EndpointsLocaliser.MissingOrInvalidRoutingSection(sectionName));
            }

            return webRoutingSection;
        }
    }
}
