/*
 * Resolves service URLs into the cached receiver configuration section by querying a discovery
 * service and two endpoints services. StartDiscovery captures the cached section on the calling
 * thread and hands it to a thread pool work item, which logs any failure; the public RunDiscovery
 * reads the section itself and lets failures propagate. Both reach one synchronized method that
 * returns at once when EndpointsInitialized is set and otherwise runs three steps in a fixed
 * order. The discovery document supplies the auth and store endpoints service URLs, the store
 * endpoints list supplies resource and session URLs, and the auth endpoints list supplies token
 * URLs. The flag is set only after all three succeed, so a failed run is retried on the next call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DeliveryServicesClients.Discovery;
using Obrotro.DeliveryServicesClients.Endpoints;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.DeliveryServicesProxy.Config.Client;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Logging;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    /// <summary>
    ///     Provides method to perform discovery and retrieve endpoints
    /// </summary>
    public class Discovery
    {
        private static readonly TraceSource ConfigTraceSource = new TraceSource("Obrotro.Web.Receiver.Configuration");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(ConfigTraceSource);

        /// <summary>
        ///     Runs discovery based on current configuration
        /// </summary>
        public static void StartDiscovery()
        {
            // The section is fetched on the calling thread and passed as work-item state, so the
            // worker never looks it up itself.
            ThreadPool.QueueUserWorkItem(DiscoveryThreadFunction, Configuration.GetConfiguration());
        }

        private static void DiscoveryThreadFunction(object obj)
        {
            try
            {
                RunDiscovery((WebReceiverConfigSection) obj);
            }
            catch (Exception exception)
            {
                // Exceptions are caught here because an unhandled exception on a thread pool
                // thread would end the process.
                Logger.LogRunDiscoveryFailure(exception);
            }
        }

        public static void RunDiscovery()
        {
            RunDiscovery(Configuration.GetConfiguration());
        }

        /// <summary>
        /// On a static method this locks on the type, so concurrent callers run discovery one at a
        /// time, and later callers see the flag set by the first if it succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void RunDiscovery(WebReceiverConfigSection configSection)
        {
            if (configSection.ServerSettings.EndpointsInitialized)
            {
                return;
            }

            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading endpoints.");

            // The discovery step writes the store and auth endpoints service URLs that the next
            // two steps read, so it must run first.
            AppendConfigurationFromDiscoveryService(configSection);
            AppendConfigurationFromEndpointsService(configSection);
            AppendConfigurationFromAuthEndpointsService(configSection);
            // Set last, so any exception above leaves it false and the partly updated section is
            // rediscovered on the next call.
            configSection.ServerSettings.EndpointsInitialized = true;

            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Complete loading endpoints.");
        }

        private static void AppendConfigurationFromDiscoveryService(WebReceiverConfigSection section)
        {
            // Throws only when all three sources are empty. A configured resources URL alone
            // passes this check, yet the store endpoints step still throws because it needs its
            // own URL.
            if (((section.ServerSettings.DiscoveryService == null) ||
                 (string.IsNullOrEmpty(section.ServerSettings.DiscoveryService.Url))) &&
                ((section.ServerSettings.StoreEndpointsService == null) ||
                 (string.IsNullOrEmpty(section.ServerSettings.StoreEndpointsService.Url))) &&
                (string.IsNullOrEmpty(section.ServerSettings.ResourcesService.Url)))
            {
                Logger.LogMissingDiscoveryServiceUrl();
                // Thrown outside the try, so it is not wrapped in DiscoveryServiceException.
                throw new DiscoveryServiceUrlNotDefinedException();
            }

            try
            {
                // Without a discovery URL this step changes nothing, and the configured endpoints
                // service URLs are used as they stand.
                if ((section.ServerSettings.DiscoveryService != null) &&
                    !string.IsNullOrEmpty(section.ServerSettings.DiscoveryService.Url))
                {
                    var discoveryServiceUrl = section.ServerSettings.DiscoveryService.Url;
                    var discoveryClient = new DiscoveryClient();
                    var discoveryDocument = discoveryClient.GetDocument(discoveryServiceUrl);

                    if (section.ServerSettings.AuthEndpointsService == null)
                    {
                        section.ServerSettings.AuthEndpointsService = new EndpointsService();
                    }
                    // Overwrites any configured auth endpoints URL with the one from the discovery
                    // document.
                    section.ServerSettings.AuthEndpointsService.Url = discoveryDocument.AuthEndpoints;

                    if (section.ServerSettings.StoreEndpointsService == null)
                    {
                        section.ServerSettings.StoreEndpointsService = new EndpointsService();
                    }
                    section.ServerSettings.StoreEndpointsService.Url = discoveryDocument.StoreEndpoints;
                    // Stores the service record as XML text; a missing record throws here and is
                    // wrapped like any other failure.
                    section.ServerSettings.ServiceRecord = discoveryDocument.ServiceRecord.OuterXml;
                }
            }
            catch (Exception ex)
            {
                Logger.LogDiscoveryServiceFailure(ex);
                throw new DiscoveryServiceException(ex);
            }
        }

        private static void AppendConfigurationFromAuthEndpointsService(WebReceiverConfigSection section)
        {
            // This URL normally comes from the discovery step, so without a discovery service it
            // must be configured directly.
            if ((section.ServerSettings.AuthEndpointsService == null) ||
                ((string.IsNullOrEmpty(section.ServerSettings.AuthEndpointsService.Url))))
            {
                Logger.LogMissingAuthEndpointsServiceUrl();
                throw new AuthEndpointsServiceUrlNotDefinedException();
            }

            try
            {
                var endpointsServiceUrl = section.ServerSettings.AuthEndpointsService.Url;
                var endpointsClient = new EndpointsClient();
                var endpointsList = endpointsClient.List(endpointsServiceUrl);

                // Both token endpoints are replaced on each run; an id missing from the list gives
                // a null URL rather than an error.
                section.ServerSettings.TokenService = new ServiceEndpoint
                {
                    Url = GetValueFromEndpoint(endpointsList, AuthEndPointsConstants.TOKEN_SERVICE)
                };

                section.ServerSettings.TokenValidationService = new ServiceEndpoint
                {
                    Url = GetValueFromEndpoint(endpointsList, AuthEndPointsConstants.TOKEN_VALIDATION_SERVICE)
                };
            }
            catch (Exception ex)
            {
                Logger.LogAuthEndpointsServiceFailure(ex);
                throw new AuthEndpointsServiceException(ex);
            }
        }

        private static void AppendConfigurationFromEndpointsService(WebReceiverConfigSection section)
        {
            if ((section.ServerSettings.StoreEndpointsService == null) ||
                ((string.IsNullOrEmpty(section.ServerSettings.StoreEndpointsService.Url))))
            {
                Logger.LogMissingEndpointsServiceUrl();
                throw new EnpointsServiceUrlNotDefinedException();
            }

            try
            {
                if ((section.ServerSettings.StoreEndpointsService != null) &&
                    !string.IsNullOrEmpty(section.ServerSettings.StoreEndpointsService.Url))
                {
                    var endpointsServiceUrl = section.ServerSettings.StoreEndpointsService.Url;
                    var endpointsClient = new EndpointsClient();
                    var endpointsList = endpointsClient.List(endpointsServiceUrl);

                    // Overwrites the resources URL with the auto-provision entry, so a configured
                    // value is replaced even when the list lacks that entry and the lookup yields
                    // null.
                    section.ServerSettings.ResourcesService.Url = GetValueFromEndpoint(endpointsList,
                        EndPointsConstants.LIST_RESOURCES_WITH_AUTO_PROVISION);
                    // A new sessions object replaces the existing one, dropping any session URLs
                    // set in configuration.
                    section.ServerSettings.SessionsService = new SessionsService
                    {
                        ListAvailableSessionsUrl = GetValueFromEndpoint(endpointsList,
                            EndPointsConstants.LIST_SESSIONS),
                        DisconnectSessionUrl = GetValueFromEndpoint(endpointsList,
                            EndPointsConstants.DISCONNECT_SESSIONS),
                        LogoffSessionUrl = GetValueFromEndpoint(endpointsList, EndPointsConstants.LOGOFF_SESSIONS)
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.LogEndpointsServiceFailure(ex);
                throw new EndpointsServiceException(ex);
            }
        }

        /// <summary>
        ///     Gets value from endpoints list that was made available from Endpoints service
        /// </summary>
        /// <param name="endpointsList">List of endpoints</param>
        /// <param name="property">Name of the endpoint</param>
        /// <returns>Endpoint value with any '{...}' part removed and trailing '/' trimmed</returns>
        private static string GetValueFromEndpoint(EndpointsDto endpointsList, string property)
        {
            // Matches ids ignoring case and takes the first match when several entries share an
            // id.
            var endpoint =
                endpointsList.Endpoints.FirstOrDefault(prop => prop.Id.Equals(property, StringComparison.OrdinalIgnoreCase));
            if (endpoint == null || endpoint.Url == null)
            {
                return null;
            }
            // The greedy pattern removes everything from the first '{' to the last '}', and then
            // all trailing slashes go: "/Sessions/{id}/" becomes "/Sessions//" and then
            // "/Sessions".
            return System.Text.RegularExpressions.Regex.Replace(endpoint.Url, "{.*}", "").TrimEnd('/');
        }
    }
}
