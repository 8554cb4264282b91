/*
 * Resolves the resources service URL by querying an optional discovery service first and the
 * endpoints service second, and writes the results into the shared configuration section.
 * StartDiscovery runs this on a thread-pool thread and only logs failures. The public RunDiscovery
 * runs it on the caller's thread and lets exceptions propagate. Both go through one synchronized
 * method guarded by EndpointsInitialized. After one success, later calls return at once; a failure
 * leaves the flag false, so the next call tries again.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DesktopAppliance.Config;
using Obrotro.DesktopAppliance.Logging;
using Obrotro.DeliveryServicesClients.Discovery;
using Obrotro.DeliveryServicesClients.Endpoints;

namespace Obrotro.DesktopAppliance.ConfigLoader
{
    public class Discovery
    {
        private static readonly TraceSource ConfigTraceSource =
            new TraceSource("Obrotro.Web.Receiver.Configuration");

        private static readonly DesktopApplianceLogger Logger = new DesktopApplianceLogger(ConfigTraceSource);


        public static void StartDiscovery()
        {
            // The section is fetched here, on the calling thread, and handed to the worker as its
            // state object.
            ThreadPool.QueueUserWorkItem(DiscoveryThreadFunction, Configuration.GetConfiguration());
        }

        private static void DiscoveryThreadFunction(object obj)
        {
            try
            {
                RunDiscovery((DaConfigSection)obj);
            }
            catch (Exception e)
            {
                // Nothing waits on the pool thread, so exceptions stop here and are only logged.
                Logger.LogRunDiscoveryFailure(e);
            }
        }

        public static void RunDiscovery()
        {
            RunDiscovery(Configuration.GetConfiguration());
        }

        /// <summary>
        /// Synchronized on a static method locks on the Discovery type, so concurrent background
        /// and request-thread callers run one at a time and a later one sees the flag already set.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void RunDiscovery(DaConfigSection configSection)
        {
            if (configSection.EndpointsInitialized)
                return;

            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading endpoints.");

            AppendConfigurationFromDiscoveryService(configSection);
            // Must follow the discovery step, which may replace ResourcesEndpoints.Url with the
            // store endpoints address that this step reads.
            AppendConfigurationFromEndpointsService(configSection);

            // Set only after both steps succeed; an exception skips it.
            configSection.EndpointsInitialized = true;

            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Complete loading endpoints.");
        }
        private static void AppendConfigurationFromDiscoveryService(DaConfigSection section)
        {
            // At least one of the two URLs must be configured. This exception is thrown outside
            // the try block, so it reaches the caller unwrapped.
            if ((section.Discovery == null || string.IsNullOrEmpty(section.Discovery.Url)) &&
                    (section.ResourcesEndpoints == null || string.IsNullOrEmpty(section.ResourcesEndpoints.Url)))
            {
                Logger.LogMissingDiscoveryServiceUrl();
                throw new DiscoveryServiceUrlNotDefinedException();
            }

            try
            {
                if (section.Discovery != null && !string.IsNullOrEmpty(section.Discovery.Url))
                {
                    var discoveryUrl = section.Discovery.Url;

                    var discoveryClient = new DiscoveryClient();
                    var discoveryDocument = discoveryClient.GetDocument(discoveryUrl);

                    // A discovery URL overrides any configured endpoints URL with the document's
                    // StoreEndpoints value.
                    if (section.ResourcesEndpoints == null)
                        section.ResourcesEndpoints = new Endpoints();

                    section.ResourcesEndpoints.Url = discoveryDocument.StoreEndpoints;
                }
            }
            catch (Exception e)
            {
                Logger.LogDiscoveryServiceFailure(e);
                throw new DiscoveryServiceException(e);
            }
        }

        private static void AppendConfigurationFromEndpointsService(DaConfigSection section)
        {
            // By now a URL is required, whether it came from configuration or from the discovery
            // document.
            if (section.ResourcesEndpoints == null || string.IsNullOrEmpty(section.ResourcesEndpoints.Url))
            {
                Logger.LogMissingEndpointsServiceUrl();
                throw new EnpointsServiceUrlNotDefinedException();
            }

            try
            {
                //resources
                if (section.ResourcesEndpoints != null && !string.IsNullOrEmpty(section.ResourcesEndpoints.Url))
                {
                    var endpointsUrl = section.ResourcesEndpoints.Url;

                    var endpointsClient = new EndpointsClient();
                    var endpoints = endpointsClient.List(endpointsUrl);

                    // Resources.Url becomes null when the list has no ListResources entry.
                    section.Resources.Url = GetValueFromEndpoint(endpoints, "ListResources");
                }
            }
            catch (Exception e)
            {
                Logger.LogEndpointsServiceFailure(e);
                throw new EndpointsServiceException(e);
            }
        }

        private static string GetValueFromEndpoint(EndpointsDto endpointsList, string property)
        {
            var listItem = System.Linq.Enumerable.FirstOrDefault(endpointsList.Endpoints, prop => prop.Id.Equals(property, StringComparison.OrdinalIgnoreCase));

            // The id match ignores case. Everything from the first '{' to the last '}' is removed
            // and trailing slashes are trimmed, so '/Store/resources/{id}/' becomes
            // '/Store/resources'.
            return listItem == null || listItem.Url == null ? null : System.Text.RegularExpressions.Regex.Replace(listItem.Url, "{.*}", "").TrimEnd('/');
        }
    }
}
