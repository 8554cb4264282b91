/*
 * Handles the store proxy's resource calls for a session. List fetches the resources with the
 * session's token and handles auth challenges by retrying or by handing the challenge to the
 * browser. It then stores two lookups in StoreProxyState: resource id to its data, and icon id to
 * icon url. Icon, GetLaunchStatus and LaunchIca depend on those lookups, so they fail until List
 * has run. GetLaunchStatus launches and keeps a successful ICA file under the resource id;
 * LaunchIca serves that file once if it is still fresh, and otherwise launches again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.Web.IconCache;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.Web.PerformanceCounters;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.StoreProxy.Attributes;
using Obrotro.Web.StoreProxy.Logging;
using Obrotro.Web.StoreProxy.Models;
using Obrotro.Web.StoreProxy.Models.Json;

namespace Obrotro.Web.StoreProxy.Controllers
{
    /// <summary>
    /// Lists the user's resources as the JSON its models describe, hands out their icons and
    /// launches them, passing each call on to the resources service with the session's token.
    /// </summary>
    [IconCacheConsumer]
    public class ResourcesController : StoreBaseController, IIconCacheConsumer
    {
        #region Constants

        /// <summary>
        /// Content type of the ICA files that LaunchIca returns.
        /// </summary>
        private const string ICA_CONTENT_TYPE = "application/x-ica; charset=utf-8";
        private const string JSON_CONTENT_TYPE = "application/json; charset=utf-8";

        #endregion Constants

        // IIconCacheConsumer
        public IIconCache IconCache { get; set; }

        #region Action

        /// <summary>
        /// Enumerates the resources; the list is kept in the proxy state, which the launch and icon
        /// calls look their ids up in.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult List()
        {
            // The counter object is disposed when the action returns, on every path.
            using (new ListResourcesPerformanceCounter())
            {
                try
                {
                    ResourcesTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "List: called.");

                    // The token may be replaced inside the loop when the service answers with a
                    // challenge.
                    string token = AuthManager.GetTokenString(ResourcesServiceUrl);
                    ResourcesRet resources;
                    // Repeats the call until the service answers without a challenge; a challenge
                    // that ProcessAuthChallenge hands back as wrChallenge is returned to the
                    // browser at once as the action's result.
                    do
                    {
                        var resourcesClient = new ResourcesClient();
                        // Forwards the headers that HeadersHelper picks from the incoming request,
                        // along with the token.
                        resources = resourcesClient.GetResources(ResourcesServiceUrl, token, HeadersHelper.GetHeadersToForwardToDS(Request));

                        if (resources.Challenge != null)
                        {
                            WebReceiverChallenge wrChallenge;
                            ProcessAuthChallenge(resources.Challenge, out token, out wrChallenge);
                            if (wrChallenge != null)
                            {
                                return wrChallenge;
                            }
                        }
                    }
                    while (resources.Challenge != null);

                    // Username falls back to the logon name when no display name is known.
                    var enumeration = new EnumerationData
                    {
                        SubscriptionsEnabled = resources.ResourcesInfo.SubscriptionsStatus == SubscriptionsStatusDto.Enabled,
                        Username = AuthManager.UserDisplayName ?? AuthManager.LogonUsername
                    };

                    // Fresh lookups are built here and swapped in whole below, so ids from an
                    // earlier listing that are absent now drop out.
                    var resourcesCache = new Dictionary<string, InternalResourceData>();
                    var iconIdToUrlCache = new Dictionary<string, string>();
                    foreach (var resource in resources.ResourcesInfo.Resources)
                    {
                        var resourceData = ConvertResourceData(resource);
                        // A repeated id keeps only the last resource's entry in the cache, though
                        // both still appear in the returned list.
                        resourcesCache[resource.Id] = new InternalResourceData { JsonResourceData = resourceData, ResourceInfo = resource };
                        // Only icons with both an id and a url are mapped; Icon answers 404 for
                        // any other id.
                        if (!string.IsNullOrEmpty(resource.IconId) && !string.IsNullOrEmpty(resource.IconUrl))
                        {
                            iconIdToUrlCache[resource.IconId] = resource.IconUrl;
                        }
                        enumeration.Resources.Add(resourceData);
                    }
                    // Sorting happens after the caches are filled, so it changes only the order in
                    // the JSON.
                    enumeration.Resources.Sort(new ResourceDataComparer());

                    StoreProxyState.ResourcesCache = resourcesCache;
                    StoreProxyState.IconIdToUrlCache = iconIdToUrlCache;
                    StoreProxyState.SubscriptionsEnabled = enumeration.SubscriptionsEnabled;

                    return Content(ToJson(enumeration), JSON_CONTENT_TYPE);
                }
                catch (Exception e)
                {
                    Logger.LogListFailure(e);
                    // Any failure, including one from the resources call or the token lookup, is
                    // logged and ends as a bare 500.
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// The icon of a listed resource, from the icon cache.
        /// </summary>
        [CsrfToken(Validate = false)]
        public ActionResult Icon(string id)
        {
            using (new IconPerformanceCounter())
            {
                try
                {
                    string iconUrl = null;
                    // The map is null until List has run in this session; in that case, as with an
                    // unknown id, the request gets a 404.
                    if (StoreProxyState.IconIdToUrlCache != null)
                    {
                        StoreProxyState.IconIdToUrlCache.TryGetValue(id, out iconUrl);
                    }
                    if (iconUrl == null)
                    {
                        return new HttpStatusActionResult(HttpStatusCode.NotFound);
                    }

                    Exception iconPersistenceException;
                    // The icon is fetched with the current token and looked up by icon id and url.
                    Icon icon = IconCache.GetIcon(AuthManager.GetTokenString(ResourcesServiceUrl), id, iconUrl, out iconPersistenceException);
                    // A persistence error is only logged; the icon from GetIcon is still returned.
                    if (iconPersistenceException != null)
                    {
                        Logger.LogIconPersistenceException(iconPersistenceException);
                    }

                    return new FileContentResult(icon.PngBytes, icon.MimeType);
                }
                catch (Exception e)
                {
                    Logger.LogIconFailure(e);
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// Launches the resource; a ready ICA file is kept for the LaunchIca call that follows.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetLaunchStatus(string id)
        {
            using (new LaunchStatusPerformanceCounter())
            {
                try
                {
                    ResourcesTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetLaunchStatus: called.");

                    WebReceiverChallenge wrChallenge;
                    // LaunchResource returns null whenever it sets wrChallenge, so the challenge
                    // must be checked before result is used.
                    var result = LaunchResource(id, out wrChallenge);
                    if (wrChallenge != null)
                    {
                        return wrChallenge;
                    }

                    string status;
                    // On Success, the ICA text is stored as UTF-8 bytes with the current time for
                    // LaunchIca to pick up, and the logon tickets are recorded. On Retry, the
                    // service's wait is passed to the view. Any other status is reported as
                    // failure.
                    if (result.Status == LaunchResultDto.LaunchStatus.Success)
                    {
                        status = @"success";
                        StoreProxyState.IcaLogonTickets.AddRange(result.ResultDetail.LogonTickets);
                        var bytes = Encoding.UTF8.GetBytes(result.ResultDetail.Ica);
                        StoreProxyState.IcaFileCache[id] = new IcaFileCacheEntry { CacheInsertionTime = DateTime.Now, IcaFileBytes = bytes };
                    }
                    else if (result.Status == LaunchResultDto.LaunchStatus.Retry)
                    {
                        status = @"retry";
                        // For example, an After of 5 gives the text pollTimeout="5", which the
                        // view writes out as an attribute.
                        ViewData["pollTimeout"] = String.Format(@"pollTimeout=""{0}""", result.ResultDetail.Retry.After);
                    }
                    else
                    {
                        status = @"failure";
                    }

                    // The status is passed as ready-made attribute text, for example
                    // status="retry".
                    ViewData["status"] = String.Format(@"status=""{0}""", status);
                    return View("LaunchStatus");
                }
                catch (Exception e)
                {
                    Logger.LogLaunchStatusFailure(e);
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// The ICA file of the resource: the one GetLaunchStatus kept, while it is fresh, else
        /// from a new launch.
        /// </summary>
        [IsUsingHttps(Validate = false)] // Allow http and redirect to https
        public ActionResult LaunchIca(string id)
        {
            using (new LaunchIcaPerformanceCounter())
            {
                try
                {
                    ResourcesTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "LaunchIca: called.");

                    IcaFileCacheEntry cacheEntry;
                    // A kept file is removed on this first read, whether fresh or not, so each one
                    // is served at most once.
                    StoreProxyState.IcaFileCache.TryGetValue(id, out cacheEntry);
                    if (cacheEntry != null)
                    {
                        StoreProxyState.IcaFileCache.Remove(id);
                        // With an expiry of 30 seconds, a file kept at 10:00:00 is served for a
                        // request at 10:00:20, but not at 10:00:30 or later; then a new launch
                        // runs.
                        if (cacheEntry.CacheInsertionTime.AddSeconds(ServerSettings.ResourcesService.IcaFileCacheExpiry) > DateTime.Now)
                        {
                            return new FileContentResult(cacheEntry.IcaFileBytes, ICA_CONTENT_TYPE);
                        }
                    }

                    WebReceiverChallenge wrChallenge;
                    // With no usable kept file, the resource is launched again, as GetLaunchStatus
                    // does.
                    var result = LaunchResource(id, out wrChallenge);
                    if (wrChallenge != null)
                    {
                        return wrChallenge;
                    }

                    // Retry counts as failure here: LaunchIca does not wait and answers 500.
                    if (result.Status != LaunchResultDto.LaunchStatus.Success)
                    {
                        ResourcesTraceSource.TraceEvent(TraceEventType.Information, (int)TraceId.Miscellaneous, "Failed to launch resource '{0}': {1}", id, result.Status);
                        return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                    }

                    // The tickets of this launch are added to the session's list, as for a launch
                    // through GetLaunchStatus.
                    StoreProxyState.IcaLogonTickets.AddRange(result.ResultDetail.LogonTickets);
                    return new FileContentResult(Encoding.UTF8.GetBytes(result.ResultDetail.Ica), ICA_CONTENT_TYPE);
                }
                catch (Exception e)
                {
                    Logger.LogLaunchIcaFailure(e);
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
            }
        }

        #endregion

        /// <summary>
        /// Posts the launch of a listed resource; a challenge the proxy cannot answer itself comes
        /// back in wrChallenge, for the browser.
        /// </summary>
        private LaunchResultDto LaunchResource(string id, out WebReceiverChallenge wrChallenge)
        {
            // Cleared first, so callers see null unless a challenge is handed back.
            wrChallenge = null;
            // An id missing from List's cache, or no cache at all yet, throws here; the calling
            // action's catch turns that into a 500.
            var resource = StoreProxyState.ResourcesCache[id].ResourceInfo;

            string token = AuthManager.GetTokenString(ResourcesServiceUrl);
            LaunchRet launch;
            do
            {
                var resourcesClient = new ResourcesClient();
                // Each pass posts to the resource's ICA launch url with the current token, the
                // client's address and the device id.
                launch = resourcesClient.Launch(resource.IcaLaunchUrl, token, Request.UserHostAddress, DeviceId,
                                                ServerSettings.ResourcesService.ShowDesktopViewer, resource.Title,
                                                HeadersHelper.GetHeadersToForwardToDS(Request), null, LAUNCHER);

                if (launch.Challenge != null)
                {
                    ProcessAuthChallenge(launch.Challenge, out token, out wrChallenge);
                    if (wrChallenge != null)
                    {
                        // The launch is abandoned; the caller returns wrChallenge instead.
                        return null;
                    }
                }
            }
            while (launch.Challenge != null);

            // Reached only after a reply without a challenge.
            return launch.LaunchResult;
        }

        private ResourceData ConvertResourceData(ResourceInfo resource)
        {
            var urlResolver = new ApplicationRelativeUrlResolver(Request.ApplicationPath);
            // Icon and launch urls are made relative to the application root. Disabled is the
            // negation of Enabled, IsDesktop is true for a type name ending in .Desktop, and
            // IconUrl is null when there is no icon id. For example, an id a\b goes into LaunchUrl
            // as ?id=a%5Cb.
            return new ResourceData
            {
                Id = resource.Id,
                Name = resource.Title,
                Description = resource.Summary,
                Path = resource.Path,
                Recommended = resource.Recommended,
                Disabled = !resource.Enabled,
                IconUrl = string.IsNullOrEmpty(resource.IconId) ? null : urlResolver.ToRelativePath(Url.Action("Icon", "Resources", new { id = resource.IconId })),
                // Resource ids hold '\', which a request path may not carry, so the id goes in the query.
                LaunchUrl = urlResolver.ToRelativePath(Url.Action("LaunchIca", "Resources")) + "?id=" + Uri.EscapeDataString(resource.Id),
                ContentLocation = resource.ContentLocation,
                IsDesktop = resource.Type.EndsWith(".Desktop"),
                ClientTypes = resource.ClientTypes.ToArray(),
                SubscriptionStatus = resource.SubscriptionStatus.HasValue ? resource.SubscriptionStatus.Value.ToString() : null,
                RequiresWorkFlow = resource.RequiresWorkFlow,
                RequiresVpn = resource.RequiresVpn,
                DesktopAssignmentType = resource.DesktopAssignmentType,
                DesktopHostName = resource.DesktopHostname
            };
        }

        /// <summary>
        /// Serializes with DataContractJsonSerializer into memory, then decodes the bytes as UTF-8,
        /// the encoding that serializer writes by default.
        /// </summary>
        private static string ToJson(EnumerationData enumeration)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(EnumerationData)).WriteObject(stream, enumeration);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Shared by every instance; listeners for this source name come from the application's
        /// diagnostics configuration.
        /// </summary>
        private static readonly TraceSource ResourcesTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Resources");
        /// <summary>
        /// Logs the actions' failures through the same trace source.
        /// </summary>
        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(ResourcesTraceSource);
    }
}
