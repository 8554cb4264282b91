/*
 * Relays session commands from the web client to the sessions service and reshapes the replies.
 * ListAvailable fetches the user's sessions, filters them by resource type against the cached
 * resources, and stores a map from session id to ICA launch URL in the per-session proxy state.
 * Launch and GetLaunchStatus resolve ids through that map, and GetLaunchStatus caches a finished
 * ICA file that a later Launch for the same id can serve once. Disconnect and Logoff send the ICA
 * logon tickets gathered by launches. Every service call runs in a loop that resolves
 * authentication challenges through ProcessAuthChallenge, either retrying with a refreshed token
 * or returning a challenge to the client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Obrotro.Web.Proxy.Filters;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Obrotro.DeliveryServicesClients.Sessions;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.DeliveryServicesProxy;
using Obrotro.Web.StoreProxy.Attributes;
using Obrotro.Web.StoreProxy.Helpers;
using Obrotro.Web.StoreProxy.Logging;
using Obrotro.Web.StoreProxy.Models;
using Obrotro.Web.StoreProxy.Models.Json;

namespace Obrotro.Web.StoreProxy.Controllers
{
    /// <summary>
    /// Class Handling Session Commands
    /// </summary>
    public class SessionsController : StoreBaseController
    {
        #region Constants

        /// <summary>
        /// Resource type that, when it is the only requested type, makes ListAvailable ask for
        /// application sessions only.
        /// </summary>
        private const string AG_AOD_RES_TYPE = "Obrotro.MPS.Application";
        /// <summary>
        /// Content type for returned ICA files; the bytes are always produced with UTF-8 encoding
        /// to match the declared charset.
        /// </summary>
        private const string ICA_CONTENT_TYPE = "application/x-ica; charset=utf-8";

        #endregion Constants

        #region Overrides

        /// <summary>
        /// Runs the base controller's action-executing steps first, then loads the AuthManager for
        /// this request's HttpContext so the token and challenge handling in the actions has one.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
            //AuthManager has to be set on OnActionExecuting, because masterpage does not have access to settable Controller properties
            AuthManager = AuthManager.GetAuthManager(HttpContext);
        }

        #endregion

        #region Action

        /// <summary>
        /// Action Method ListAvailableSessions
        /// </summary>
        /// <returns>ListAvailableSessions</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ListAvailable(List<string> resourceTypes)
        {
            // Any exception here, including a failed service call or a duplicate session id being
            // added to the map, is logged and answered with a 500 status.
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "ListAvailable: called.");

                var listUrl = ServerSettings.SessionsService.ListAvailableSessionsUrl;
                // Example: resourceTypes ["Obrotro.MPS.Application"] gives true; adding a second
                // type, or passing null or an empty list, gives false, so AppSessionsOnly is not
                // requested.
                var activeAppsOnly = resourceTypes != null && resourceTypes.Contains(AG_AOD_RES_TYPE) && resourceTypes.Count == 1;
                var parameters = new SessionParametersDto
                {
                    ClientName = DeviceId,
                    DeviceId = DeviceId,
                    IncludeActiveSessions = true,
                    AppSessionsOnly = activeAppsOnly
                };

                SessionStateDto sessions;

                // Starts from the cached token for the resources service URL; ProcessAuthChallenge
                // may replace it inside the loop.
                string token = AuthManager.GetTokenString(ResourcesServiceUrl);
                ObneZoChallenge challenge;
                // A challenged call goes to ProcessAuthChallenge, which either yields a
                // WebReceiverChallenge that is returned to the client at once, or a fresh token
                // for another attempt. The loop ends only when a call comes back unchallenged, and
                // headers and client are rebuilt on each pass.
                do
                {
                    var headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                    var sessionsClient = new SessionsClient();
                    sessions = sessionsClient.ListAvailableSessions(listUrl, token, parameters,headersToForward, out challenge);

                    if (challenge != null)
                    {
                        SessionsTraceSource.TraceInformation(SessionId + " - ListAvailable: The request was challenged.");
                        WebReceiverChallenge wrChallenge;
                        ProcessAuthChallenge(challenge, out token, out wrChallenge);
                        if (wrChallenge != null)
                        {
                            return wrChallenge;
                        }
                    }

                }
                while (challenge != null); // Looping for retry in case the challenge on the response wasnt for us to handle.

                // Create a list of sessions and build a dictionary of ica urls
                var map = new Hashtable();
                var sessionList = new List<JSonSessionDto>();

                // The filled map is stored in this proxy state so that Launch and GetLaunchStatus
                // can turn a session id back into its launch URL.
                var proxyState = StoreProxyState.GetResourcesProxyState(HttpContext);
                foreach (SessionDto session in sessions.Sessions)
                {
                    // Sessions without an initial app are always kept; others are kept only if a
                    // cached resource of a requested type matches them, as decided by
                    // IsSessionInitialResourceOfType.
                    if((session.InitialApp == null) || IsSessionInitialResourceOfType(session, resourceTypes, proxyState))
                    {
                    sessionList.Add(new JSonSessionDto
                    {
                        SessionId = session.Id
                    });

                    // Store the session's ica launch url in the map kept in the proxy state
                    map.Add(session.Id, session.LaunchIca.Url);
                }
                }
                // The new map replaces the previous one entirely, so ids that were filtered out or
                // missing in this listing can no longer be launched.
                proxyState.SessionsMap = map;

                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "ListAvailable: returning " + sessionList);
                
                // Serialised as a JSON array of objects that hold only SessionId; the action
                // accepts POST only, which fits JsonResult's default refusal of GET requests.
                return new JsonResult
                {
                    Data = sessionList
                };
            }
            catch (Exception e)
            {
                Logger.LogListAvailableSessionsFailure(e);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
        
        /// <summary>
        /// Returns true when no types were requested (null or empty list). Otherwise it scans every
        /// cached resource for one whose Id ends with the session's InitialApp and whose Type is in
        /// the list. For example, InitialApp "Notepad" matches a resource id "Farm.Notepad" of a
        /// requested type; because this is suffix matching, any id ending in the same text also
        /// matches.
        /// </summary>
        private bool IsSessionInitialResourceOfType(SessionDto session, List<string> resourceTypes, StoreProxyState proxyState)
        {
            if ((resourceTypes == null) || (resourceTypes.Count == 0))
            {
                return true;
            }

            return proxyState.ResourcesCache.Any(
                pair => ((pair.Value.ResourceInfo.Id.EndsWith(session.InitialApp)) &&
                         (resourceTypes.Contains(pair.Value.ResourceInfo.Type))));
        }

        /// <summary>
        /// Action Method Launch
        /// </summary>
        /// <returns>LaunchResult</returns>
        [IsUsingHttps(Validate = false)] // Allow http and redirect to https
        public ActionResult Launch(string id)
        {
            // Exceptions, including an id that is absent from the sessions map, are logged and
            // answered with a 500 status.
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "Launch: called.");

                // Strips one trailing ".ica" (the dot is escaped, so it must be a literal dot), so
                // "abc.ica" becomes "abc" and both forms find the same cache and map entries.
                id = Regex.Replace(id, @"\.ica$", "");

                IcaFileCacheEntry cacheEntry;
                                
                // A cached ICA file is used only once: it is removed as soon as it is found, and
                // it is served only if it is younger than IcaFileCacheExpiry seconds. For example,
                // an entry inserted at 10:00:00 with an expiry of 30 is served until just before
                // 10:00:30; after that a fresh launch is made.
                StoreProxyState.IcaFileCache.TryGetValue(id, out cacheEntry);
                if (cacheEntry != null)
                {
                    StoreProxyState.IcaFileCache.Remove(id);
                    var expiry = ServerSettings.ResourcesService.IcaFileCacheExpiry;
                    if (cacheEntry.CacheInsertionTime.AddSeconds(expiry) > DateTime.Now)
                    {
                        return new FileContentResult(cacheEntry.IcaFileBytes, ICA_CONTENT_TYPE);
                    }
                }

                var proxyState = StoreProxyState.GetResourcesProxyState(HttpContext);
                var sessionsMap = proxyState.SessionsMap;
                // Hashtable returns null for an unknown id, so ToString throws and the catch
                // answers 500; ListAvailable must therefore have listed this id earlier in the
                // session.
                var launchUrl = sessionsMap[id].ToString();

                // Using GetHeadersToForwardToDS as old method of gathering cookie/url headers to relay to DataService doesn't work on AppV.
                // This now relays all request headers. (except Host, Referrer, and IfNoneMatch)
                var headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                var parameters = new LaunchParametersDto
                {
                    Display = DisplayTypeDto.LargeIcon,
                    ClientAddress = Request.UserHostAddress,
                    ClientName = DeviceId,
                    DeviceId = DeviceId,
                    ShowDesktopViewer = ServerSettings.ResourcesService.ShowDesktopViewer,
                    Launcher = LAUNCHER
                };

                LaunchResultDto results;
                ObneZoChallenge challenge;
                // Same challenge loop as in ListAvailable, except that the headers are gathered
                // once before the loop and reused on every retry.
                string tokenString = AuthManager.GetTokenString(ResourcesServiceUrl);
                do
                {
                    var sessionsClient = new SessionsClient();
                    results = sessionsClient.LaunchSession(launchUrl, tokenString, parameters, headersToForward, out challenge);

                    if (challenge != null)
                    {
                        SessionsTraceSource.TraceInformation(SessionId + " - Launch: The request was challenged.");
                        WebReceiverChallenge wrChallenge;
                        ProcessAuthChallenge(challenge, out tokenString, out wrChallenge);
                        if (wrChallenge != null)
                        {
                            return wrChallenge;
                        }
                    }
                }
                while (challenge != null); // Looping for retry in case the challenge on the response wasnt for us to handle.

                // A null result from an unchallenged call is treated as a failed launch and
                // answered with a 500 status.
                if (results == null)
                {
                    SessionsTraceSource.TraceEvent(TraceEventType.Information, (int) TraceId.Miscellaneous, "Failed to reconnect session '{0}'", id);
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }

                // For a retry, the LaunchStatus view receives preformatted attribute text; for
                // example, Retry.After 3000 gives pollTimeout="3000" together with status="retry",
                // and no ICA file is returned.
                if (results.Status == LaunchResultDto.LaunchStatus.Retry)
                {
                    var pollDelayMs = results.ResultDetail.Retry.After;
                    ViewData["pollTimeout"] = String.Format(@"pollTimeout=""{0}""", pollDelayMs);
                    ViewData["status"] = @"status=""retry""";
                    return View("LaunchStatus");
                }

                // Logon tickets from each non-retry launch accumulate in StoreProxyState, where
                // Disconnect and Logoff later send them all.
                StoreProxyState.IcaLogonTickets.AddRange(results.ResultDetail.LogonTickets);

                // Return the ica file
                var bytes = Encoding.UTF8.GetBytes(results.ResultDetail.Ica);
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "Launch: returning " + bytes);

                // Returns the ICA text as UTF-8 bytes under ICA_CONTENT_TYPE.
                return new FileContentResult(bytes, ICA_CONTENT_TYPE);
            }
            catch (Exception e)
            {
                Logger.LogLaunchSessionsFailure(e);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Action Method GetLaunchStatus
        /// </summary>
        /// <returns>ActionResult</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetLaunchStatus(string id)
        {
            // Polling counterpart of Launch. It sends the same launch request but always answers
            // with the LaunchStatus view; on success it stores the ICA file in IcaFileCache under
            // the stripped id, so the next Launch for that id can return it without another
            // service call.
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetLaunchStatus: called.");

                id = Regex.Replace(id, @"\.ica$", "");

                var proxyState = StoreProxyState.GetResourcesProxyState(HttpContext);
                var sessionsMap = proxyState.SessionsMap;
                // As in Launch, an id absent from the map makes ToString throw, and the catch
                // returns 500.
                var launchUrl = sessionsMap[id].ToString();

                // Using GetHeadersToForwardToDS as old method of gathering cookie/url headers to relay to DataService doesn't work on AppV.
                // This now relays all request headers. (except Host, Referrer, and IfNoneMatch)
                var headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                var parameters = new LaunchParametersDto
                {
                    Display = DisplayTypeDto.LargeIcon,
                    ClientAddress = Request.UserHostAddress,
                    ClientName = DeviceId,
                    DeviceId = DeviceId,
                    ShowDesktopViewer = ServerSettings.ResourcesService.ShowDesktopViewer,
                    Launcher = LAUNCHER
                };

                LaunchResultDto results;
                ObneZoChallenge challenge;
                string tokenString = AuthManager.GetTokenString(ResourcesServiceUrl);
                do
                {
                    var sessionsClient = new SessionsClient();
                    results = sessionsClient.LaunchSession(launchUrl, tokenString, parameters, headersToForward, out challenge);

                    if (challenge != null)
                    {
                        SessionsTraceSource.TraceInformation(SessionId + " - GetLaunchStatus: The request was challenged.");
                        WebReceiverChallenge wrChallenge;
                        ProcessAuthChallenge(challenge, out tokenString, out wrChallenge);
                        if (wrChallenge != null)
                        {
                            return wrChallenge;
                        }
                    }
                }
                while (challenge != null); // Looping for retry in case the challenge on the response wasnt for us to handle.

                if (results == null)
                {
                    SessionsTraceSource.TraceEvent(TraceEventType.Information, (int)TraceId.Miscellaneous, "Failed to reconnect session '{0}'", id);
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }

                string status;
                // Success stores the tickets and caches the ICA bytes; Retry also sets
                // pollTimeout. Failure and any unrecognised status both report "failure", and the
                // unrecognised case is also traced as an error.
                if (results.Status == LaunchResultDto.LaunchStatus.Success)
                {
                    status = @"success";
                    StoreProxyState.IcaLogonTickets.AddRange(results.ResultDetail.LogonTickets);
                    var bytes = Encoding.UTF8.GetBytes(results.ResultDetail.Ica);
                    // The insertion time uses DateTime.Now, the same local clock that Launch
                    // compares against when it checks expiry.
                    StoreProxyState.IcaFileCache[id] = new IcaFileCacheEntry { CacheInsertionTime = DateTime.Now, IcaFileBytes = bytes };
                }
                else if (results.Status == LaunchResultDto.LaunchStatus.Retry)
                {
                    status = @"retry";
                    var pollDelayMs = results.ResultDetail.Retry.After;
                    ViewData["pollTimeout"] = String.Format(@"pollTimeout=""{0}""", pollDelayMs);
                }
                else if (results.Status == LaunchResultDto.LaunchStatus.Failure)
                {
                    status = @"failure";
                }
                else
                {
                    status = @"failure";
                    SessionsTraceSource.TraceEvent(TraceEventType.Error, (int)TraceId.Miscellaneous, "unsupported launch status status code returned: '{0}', launch failed", results.Status);
                }

                // For example, status "success" becomes the attribute text status="success" for
                // the view.
                ViewData["status"] = String.Format(@"status=""{0}""", status);
                return View("LaunchStatus");
            }
            catch (Exception e)
            {
                Logger.LogLaunchSessionsFailure(e);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }


        /// <summary>
        /// Action Method Disconnect
        /// </summary>
        /// <returns>Disconnect</returns>
        public ActionResult Disconnect()
        {
            // Sends every ICA logon ticket collected by earlier launches in this session; the JSON
            // reply carries the service's status enum name as a string.
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "Disconnect: called.");

                var disconnectUrl = ServerSettings.SessionsService.DisconnectSessionUrl;
                var parameters = new SessionParametersDto
                {
                    ClientName = DeviceId,
                    DeviceId = DeviceId,
                    IncludeActiveSessions = true,
                    Tickets = StoreProxyState.IcaLogonTickets
                };

                SessionResultDto result;
                ObneZoChallenge challenge;
                string tokenString = AuthManager.GetTokenString(ResourcesServiceUrl);
                var headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                do
                {
                    var sessionsClient = new SessionsClient();
                    result = sessionsClient.Disconnect(disconnectUrl, tokenString, parameters, headersToForward, out challenge);
                    
                    if (challenge != null)
                    {
                        SessionsTraceSource.TraceInformation(SessionId + " - Disconnect: The request was challenged.");
                        WebReceiverChallenge wrChallenge;
                        ProcessAuthChallenge(challenge, out tokenString, out wrChallenge);
                        if (wrChallenge != null)
                        {
                            return wrChallenge;
                        }
                    }
                }
                while (challenge != null); // Looping for retry in case the challenge on the response wasnt for us to handle.

                // A null result throws when Status is read here, and the catch answers with a 500
                // status.
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "Disconnect: returning " + result.Status);
                return new JsonResult
                {
                    Data = new JSonSessionResult
                    {
                        Result = result.Status.ToString()
                    }
                };
            }
            catch (Exception e)
            {
                Logger.LogDisconnectSessionsFailure(e);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Action Method Logoff
        /// </summary>
        /// <returns>Logoff</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Logoff()
        {
            // Failures here still produce SessionLogoffActionResult, with false, rather than an
            // HTTP error status.
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "Logoff: called.");

                var logoffUrl = ServerSettings.SessionsService.LogoffSessionUrl;
                var parameters = new SessionParametersDto
                {
                    ClientName = DeviceId,
                    DeviceId = DeviceId,
                    IncludeActiveSessions = true,
                    Tickets = StoreProxyState.IcaLogonTickets
                };
                
                string tokenString = AuthManager.GetTokenString(ResourcesServiceUrl);
                var headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                SessionResultDto result;
                ObneZoChallenge challenge;
                do
                {
                    var sessionsClient = new SessionsClient();
                    result = sessionsClient.Logoff(logoffUrl, tokenString, parameters, headersToForward, out challenge);
                    
                    if (challenge != null)
                    {
                        SessionsTraceSource.TraceInformation(SessionId + " - Logoff: The request was challenged.");
                        WebReceiverChallenge wrChallenge;
                        ProcessAuthChallenge(challenge, out tokenString, out wrChallenge);
                        if (wrChallenge != null)
                        {
                            return wrChallenge;
                        }
                    }
                }
                while (challenge != null); // Looping for retry in case the challenge on the response wasnt for us to handle.

                bool resultBool;
                // Success maps to true, while Disconnected and Failure map to false; any other
                // status throws with its value stored in the exception's Data, and the catch logs
                // it and reports false.
                switch (result.Status)
                {
                    case SessionResultStatusDto.Success:
                        resultBool = true;
                        break;
                    case SessionResultStatusDto.Disconnected:
                    case SessionResultStatusDto.Failure:
                        resultBool = false;
                        break;
                    default:
                        var argumentOutOfRangeException = new ArgumentOutOfRangeException();
                        argumentOutOfRangeException.Data["result.Status"] = result.Status;
                        throw argumentOutOfRangeException;
                }

                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "Logoff: returning " + resultBool);
                return new SessionLogoffActionResult(resultBool);
            }
            catch (Exception e)
            {
                Logger.LogLogoffSessionsFailure(e);
                return new SessionLogoffActionResult(false);
            }
        }

        #endregion

        /// <summary>
        /// Static and shared by every instance; Logger below writes through this same source.
        /// </summary>
        private static readonly TraceSource SessionsTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Sessions");
        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(SessionsTraceSource);
    }
}
