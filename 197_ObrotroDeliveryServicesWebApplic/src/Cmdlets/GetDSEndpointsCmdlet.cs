/*
 * Lists the endpoints of a located web application as PowerShell objects. It finds the feature
 * instance and web application instance through LocateWebApplicationBase, then opens that
 * application's web configuration by site and virtual path. Inside a ConfigurationOverride scope
 * it gathers internal and external endpoint routes, removes duplicate ids and resolves each route
 * to an absolute URL against the HostBaseUrl framework property. Skipped or duplicated routes are
 * reported as warnings, and any exception becomes a non-terminating error record.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.WebApplication.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, "DSEndpoints", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSEndpointsCmdlet : LocateWebApplicationBase
    {
        protected override void ProcessRecord()
        {
            // The tracer is created before the try and disposed in finally, so it is closed on
            // both success and error.
            CmdletTracer cmdletTracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this);
            try
            {
                var featureInstance = FindFeatureInstance();
                if (featureInstance == null)
                {
                    throw new FeatureInstanceNotFoundException();
                }

                var webInstance = FindWebApplicationInstance(featureInstance);
                if (webInstance == null)
                {
                    throw new WebApplicationNotFoundException();
                }

                // A missing HostBaseUrl becomes an empty string, so relative URLs then start at
                // the virtual path, e.g. "" with "/app" gives "/app".
                var hostBaseUrl = FrameworkController.GetFrameworkProperty("HostBaseUrl") ?? "";
                var endpoints = GetEndpoints(webInstance, hostBaseUrl);

                // WriteObject without enumeration sends the whole list down the pipeline as a
                // single object.
                WriteObject(ToPSObjects(endpoints));
            }
            catch(Exception ex)
            {
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
            finally
            {
                if (cmdletTracer != null)
                {
                    cmdletTracer.Dispose();
                }
            }
        }

        private List<Endpoint> GetEndpoints(IWebApplicationInstance webInstance, string hostBaseUrl)
        {
            var configuration = GetConfiguration(webInstance);
            // Both route lookups and the conversion run inside this using block, and ToList makes
            // each result concrete before the override is disposed, so no lazy query runs after it
            // ends.
            using (var configurationOverride = new ConfigurationOverride(configuration))
            {
                // Internal routes come first, so they keep their place ahead of external ones in
                // the output.
                var endpointRoutes = GetInternalEndpoints().Concat(GetExternalEndpoints()).ToList();

                // Duplicate ids produce one warning naming them, and then DistinctPreservingOrder
                // reduces the list while keeping the existing order.
                var duplicatedEndpointIds = endpointRoutes.Select(endpoint => endpoint.Id).Duplicates().ToList();
                if (duplicatedEndpointIds.Any())
                {
                    var warningMessage = String.Format("The result contain endpoint routes with duplicated ids: {0}", duplicatedEndpointIds.ToArrayString());
                    WriteWarning(warningMessage);
                    TraceLine(warningMessage);

                    endpointRoutes = endpointRoutes.DistinctPreservingOrder().ToList();
                }

                return endpointRoutes.Select(endpointRoute => ConvertEndpoint(endpointRoute, hostBaseUrl, webInstance)).ToList();
            }
        }

        /// <summary>
        /// A missing or invalid routing section gives a warning and an empty sequence, so internal
        /// endpoints are still listed.
        /// </summary>
        private IEnumerable<EndpointRoute> GetExternalEndpoints()
        {
            var routingSection = GetRoutingSection();
            if (routingSection == null)
            {
                WriteWarning("Missing or invalid external endpoints configuration, ignoring external endpoints.");
                TraceLine("Missing or invalid external endpoints configuration, ignoring external endpoints.");
                return Enumerable.Empty<EndpointRoute>();
            }

            return ExternalEndpointsHelper.GetExternalEndpoints(routingSection);
        }

        /// <summary>
        /// The helper reports through the out state how many routes it skipped, and each non-zero
        /// count yields one warning.
        /// </summary>
        private IEnumerable<EndpointRoute> GetInternalEndpoints()
        {
            InvalidEndpointsState state;
            var endpoints = InternalEndpointsHelper.GetInternalEndpoints(out state);

            if (state.EmptyEndpointCount > 0)
            {
                var warningMessage = String.Format("{0} route(s) with empty endpoint ids, routes ignored.", state.EmptyEndpointCount);

                WriteWarning(warningMessage);
                Trace.Write(warningMessage);
            }

            if (state.CapabilitiesWithoutEndpointCount > 0)
            {
                var warningMessage = String.Format("{0} route(s) with capabilities but no endpoint id, routes ignored.", state.CapabilitiesWithoutEndpointCount);

                WriteWarning(warningMessage);
                TraceLine(warningMessage);
            }

            return endpoints;
        }

        private static Endpoint ConvertEndpoint(EndpointRoute endpointRoute, string hostBaseUrl, IWebApplicationInstance webInstance)
        {
            return new Endpoint()
            {
                Id = endpointRoute.Id,
                AbsoluteUrl = GetAbsoluteUrl(endpointRoute, hostBaseUrl, webInstance),
                Capabilities = endpointRoute.Capabilities
            };
        }

        /// <summary>
        /// A relative route is joined as host base, then virtual path, then route URL, e.g.
        /// "base/", "/app", "svc" gives "/app/svc" and then "base/app/svc". Absolute URLs are
        /// returned unchanged.
        /// </summary>
        private static string GetAbsoluteUrl(EndpointRoute endpointRoute, string hostBaseUrl, IWebApplicationInstance webInstance)
        {
            if (!endpointRoute.IsAbsoluteUrl)
            {
                return PathCombine(hostBaseUrl, PathCombine(webInstance.VirtualPath, endpointRoute.Url));
            }
            
            return endpointRoute.Url;
        }

        /// <summary>
        /// The configuration is opened for the application's virtual path on the site given by its
        /// numeric id as text.
        /// </summary>
        private static System.Configuration.Configuration GetConfiguration(IWebApplicationInstance webInstance)
        {
            var configPath = webInstance.VirtualPath;
            var siteId = webInstance.SiteId.ToString();

            var configuration = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(configPath, siteId);

            return configuration;
        }

        /// <summary>
        /// The "as" cast returns null when the section is of another type. Configuration errors are
        /// traced and also turned into null, while other exceptions reach ProcessRecord's catch.
        /// </summary>
        private static RoutingSection GetRoutingSection()
        {
            try
            {
                var section = ConfigurationUtil.GetSection(RoutingSection.DefaultSectionName);
                return (section as RoutingSection);
            }
            catch (ConfigurationErrorsException ex)
            {
                TraceLine("Invalid routing section: {0}", ex);
                return null;
            }
        }

        public static List<PSObject> ToPSObjects(List<Endpoint> endpoints)
        {
            return endpoints.Select(endpoint => endpoint.ToPSObject()).ToList();
        }
        
        /// <summary>
        /// Joins two parts with exactly one slash between them: a doubled slash loses one, a
        /// missing one is added, and a single one is kept. For example, "a/" with "/b", "a" with
        /// "b" and "a" with "/b" all give "a/b".
        /// </summary>
        private static string PathCombine(string path1, string path2)
        {
            if (path1.EndsWith("/") && path2.StartsWith("/"))
            {
                return path1 + path2.Substring(1);
            }
            else if (!path1.EndsWith("/") && !path2.StartsWith("/"))
            {
                return path1 + "/" + path2;
            }
            else
            {
                return path1 + path2;
            }
        }
    }
}
