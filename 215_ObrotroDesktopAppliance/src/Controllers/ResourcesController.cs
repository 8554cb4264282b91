/*
 * Lists a signed-in user's desktops, launches the chosen one, delivers its ICA file and powers the
 * machine off on request. The actions share state through DaSessionState: ResourcesCache,
 * SelectedResource, LauncherUrl, LaunchStatus, PollIntervalSeconds, LaunchErrorKey,
 * RestartSuggested and IcaFileCache. DesktopChoices fills the list. DesktopChoice, or
 * GetLaunchStatus when the multi-desktop page is turned off, stores the selected resource and a
 * Launcher URL. Launcher calls the resources service, keeps successful ICA bytes in IcaFileCache
 * and builds the LaunchIca URL. LaunchIca serves those bytes once or launches again.
 * GetLaunchStatus, LaunchError and PowerOff read or set the shared launch status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using LaunchResultDetails = Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

using Obrotro.DesktopAppliance.Attributes;
using Obrotro.DesktopAppliance.ConfigLoader;
using Obrotro.DesktopAppliance.Properties;
using Obrotro.DesktopAppliance.Models;
using Obrotro.DesktopAppliance.Logging;


namespace Obrotro.DesktopAppliance.Controllers
{
	/// <summary>
	/// Main Controller for the resources page.
	/// </summary>
	[DaAuth(Order = 2)]
	public class ResourcesController : DaControllerBase
	{
		private static readonly TraceSource TraceSource = new TraceSource("Obrotro.DesktopAppliance.Resources");
		private static readonly DesktopApplianceLogger Logger = new DesktopApplianceLogger(TraceSource);
		/// <summary>
		/// Passed as the ICA template argument to every Launch call in this class.
		/// </summary>
		private const string DESKTOP_APPLIANCE_ICA_TEMPLATE = "DAC";
		/// <summary>
		/// Remedy hint that SetLaunchErrorMessage looks for to suggest a restart.
		/// </summary>
		private const string REMEDY_HINT_RESTART_DESKTOP = "restart-desktop";

        /// <summary>
        /// Passed as the final argument to every Launch call in this class.
        /// </summary>
        private const string LAUNCHER = "WI";

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DesktopChoices()
        {
            string errorKey = null;
            string messageKey = null;
            ResourcesViewData viewData = new ResourcesViewData();

            // Get the list of desktops
            try
            {
                // The call's return value is an error key, with null on success. The desktops
                // themselves are read from DaSessionState.ResourcesCache afterwards.
                errorKey = DaSessionState.ResourcesEnumerator.GetResources();
            }
            catch (Exception e)
            {
                // After an exception errorKey stays null. This key then survives only if the cache
                // still holds desktops; a null or empty cache replaces it with DACNoDesktopForUser
                // below.
                viewData.MessageKey = "DACGeneralError";
                Logger.LogListFailure(e);
            }

            EnumerationData enumeration = new EnumerationData();
            Dictionary<string, InternalResourceData> desktopList = DaSessionState.ResourcesCache;

            // Precedence is the enumeration error key first, then an empty list, then the choices.
            if (errorKey != null)
            {
                messageKey = errorKey;
            }
            else if (desktopList == null ||
                      desktopList.Count == 0)
            {
                messageKey = "DACNoDesktopForUser";
            }
            else
            {
                //get data back from cache
                foreach(KeyValuePair<string, InternalResourceData> kvp in desktopList )
                {
                    enumeration.Resources.Add(kvp.Value.XmlResourceData);
                }
                // Entries are added in dictionary order; ResourceDataComparer decides the order on
                // screen.
                enumeration.Resources.Sort(new ResourceDataComparer());
                viewData.LaunchStatus = "CHOICES";
            }
            viewData.Desktops = enumeration;

            // Any message key turns the page into a non-recoverable error page, overwriting the
            // CHOICES status.
            if (null != messageKey)
            {
                viewData.LaunchStatus = "ERROR";
                viewData.MessageKey = messageKey;
                viewData.Message = GetEncodedMessage(messageKey);
                viewData.Recoverable = "false";
            }

            return View(viewData);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DesktopChoice(string CTX_Application)
        {
            InternalResourceData internalResource;
            // Expects ResourcesCache to have been filled already, for example by DesktopChoices.
            // An unknown id leaves internalResource null.
            DaSessionState.ResourcesCache.TryGetValue(CTX_Application, out internalResource);
            ResourceInfo selectedResource = internalResource == null ? null : internalResource.ResourceInfo; 
            ResourcesViewData viewData = new ResourcesViewData();

            // An id missing from the cache is reported as a removed app.
            if (selectedResource == null)
            {
                viewData.LaunchStatus = "ERROR";
                viewData.LauncherUrl = "";
                viewData.Restartable = "false";
                viewData.MessageKey = "AppRemoved";
                viewData.Message = GetEncodedMessage("AppRemoved");
                viewData.Recoverable = "false";
            }
            else
            {
                // The whole query tail, token included, is HTML-encoded before spaces become %20.
                // For example, id "Desk 1" with token "abc" gives
                // "../Resources/Launcher?CTX_Application=Desk%201&amp;CsrfToken=abc".
                string launcherUrl = "../Resources/Launcher?CTX_Application="
                    + HttpUtility.HtmlEncode(CTX_Application + "&CsrfToken=" + CsrfToken.Get(HttpContext)).Replace(" ", "%20");

                // Kept in session so GetLaunchStatus and PowerOff later act on the same resource
                // and URL.
                DaSessionState.SelectedResource = selectedResource;
                DaSessionState.LauncherUrl = launcherUrl;

                viewData.LaunchStatus = "NONE";
                viewData.LauncherUrl = launcherUrl;
                // Restart is offered only when the resource has a power-off URL.
                viewData.Restartable = (String.IsNullOrEmpty(selectedResource.MachinePowerOffUrl)) ? "false" : "true";
                viewData.IconId = selectedResource.IconId;
            }

            // Adding tokens to viewData
            viewData.CsrfToken = CsrfToken.Get(HttpContext);
            viewData.PollIntervalSeconds = 0;

            return View(viewData);
        }

        [CsrfToken(Validate = false)]
        public ActionResult Icon(string id)
        {
            try
            {
                String iconUrl;
                // Only ids that enumeration placed in IconIdToUrlCache are served; any other id
                // gets 404.
                DaSessionState.IconIdToUrlCache.TryGetValue(id, out iconUrl);

                if (null == iconUrl)
                {
                    return new HttpStatusActionResult(System.Net.HttpStatusCode.NotFound);
                }

                // Respond with NotModified if the client says so:
                if (!String.IsNullOrEmpty(Request.Headers["If-Modified-Since"]))
                {
                    // The header value is not compared with any date; its presence alone produces
                    // 304 with an empty body.
                    Response.StatusCode = (int)System.Net.HttpStatusCode.NotModified;
                    Response.StatusDescription = "Not Modified";
                    return new EmptyResult();
                }

                // The icon cache fetches with a token issued for the resources service URL.
                String awtToken = DaSessionState.AuthManager.GetTokenString(DaSessionState.ResourcesServiceUrl);

                Exception iconException;
                Obrotro.DeliveryServices.Web.IconCache.Icon icon = DaSessionState.IconCache.GetIcon(
                    awtToken,
                    id,
                    iconUrl,
                    out iconException
                );

                if (icon != null)
                {
                    // Sends the icon's PNG bytes with the MIME type the icon cache reports.
                    return new FileContentResult(icon.PngBytes, icon.MimeType);
                }
            }
            catch { }

            // A missing icon and any exception both end here as 404.
            return new HttpStatusActionResult(System.Net.HttpStatusCode.NotFound);
        }

		/// <summary>
		/// Builds the launch-status view from the session state that the other actions leave
		/// behind.
		/// </summary>
		public ActionResult GetLaunchStatus()
		{
			ResourcesViewData viewData = new ResourcesViewData();
            ResourceInfo selectedResource;

            // If settings don't show multi-desktop page and this is the first time we've been here, this needs to go to the desktop launch pages.
            if ((false == Configuration.GetConfiguration().Resources.ShowMultiDesktop)
                && (null == DaSessionState.SelectedResource))
            {
                string launcherUrl;
                TraceSource.TraceInformation("Resources/GetLaunchStatus: don't show multi desktop.");
                // This branch runs only while no resource is selected, so the automatic pick
                // happens once per session.
                selectedResource = GetSingleDesktopToLaunch();
                if (selectedResource != null)
                {
                    // Same encoding as in DesktopChoice, but keyed by the resource's Id.
                    launcherUrl = "../Resources/Launcher?CTX_Application="
                        + System.Web.HttpUtility.HtmlEncode(selectedResource.Id + "&CsrfToken=" + CsrfToken.Get(HttpContext)).Replace(" ", "%20");

                    DaSessionState.SelectedResource = selectedResource;
                    DaSessionState.LauncherUrl = launcherUrl;

                    // Extra desktops are only logged; the first one by title is still launched.
                    if (DaSessionState.ResourcesCache.Count > 1)
                    {
                        // the system is configured to not show the the choices.
                        Logger.LogMultipleDesktopsFound(DaSessionState.AuthManager.LogonUsername, DaSessionState.ResourcesCache.Count);
                    }
                }
                else
                {
                    // No desktop at all is stored as an error, so the status mapping below returns
                    // "ERROR".
                    DaSessionState.LaunchStatus = LaunchStatusCode.Error;
                    DaSessionState.LauncherUrl = "";
                    DaSessionState.LaunchErrorKey = "DACNoDesktopForUser";
                }
            }

            // These values reflect whatever Launcher, LaunchIca or PowerOff last stored.
            viewData.LaunchStatus = MapLaunchStatusCodeToString(DaSessionState.LaunchStatus);
            viewData.LauncherUrl = DaSessionState.LauncherUrl;
            viewData.PollIntervalSeconds = DaSessionState.PollIntervalSeconds;

            selectedResource = DaSessionState.SelectedResource;
            string restartable = (selectedResource != null && !String.IsNullOrEmpty(selectedResource.MachinePowerOffUrl)) ? "true" : "false";
            viewData.Restartable = restartable;

            string iconId = selectedResource != null ? selectedResource.IconId : null;
            viewData.IconId = iconId;

            if (DaSessionState.LaunchStatus == LaunchStatusCode.Error)
			{
				// Falls back to GeneralAppLaunchError when no specific key was stored.
				string messageKey = DaSessionState.LaunchErrorKey ?? "GeneralAppLaunchError";
				viewData.MessageKey = messageKey;
				viewData.Message = GetEncodedMessage(messageKey);
				// RestartSuggested is set by SetLaunchErrorMessage from the service's remedy
				// hints.
				viewData.Recoverable = DaSessionState.RestartSuggested ? "true" : "false";
			}

			return View(viewData);		
		}
        
        /// <summary>
        /// Enumerates only when the cache has never been created, then returns the desktop with the
        /// lowest title, or null when there are none. For example, titles "Beta" and "Alpha" return
        /// "Alpha".
        /// </summary>
        private ResourceInfo GetSingleDesktopToLaunch()
        {
            //if the collection is null, we need to force the enumeration to create it.
            if( null == DaSessionState.ResourcesCache )
            {
                DaSessionState.ResourcesEnumerator.GetResources();
            }

            Dictionary<string, InternalResourceData> resourcesDict = DaSessionState.ResourcesCache;

            // Maintaining existing behavior to serve desktop with title sorted in ascending order
            return (null == resourcesDict || resourcesDict.Count == 0) ? null : resourcesDict.OrderBy(kvp => kvp.Value.ResourceInfo.Title).First().Value.ResourceInfo;
        }

		/// <summary>
		/// Each status other than None, Done, Delayed and Restarting, including Error, maps to
		/// "ERROR".
		/// </summary>
		private static string MapLaunchStatusCodeToString(LaunchStatusCode launchStatusCode)
		{
			switch (launchStatusCode)
			{
				case LaunchStatusCode.None:
					return "NONE";
				case LaunchStatusCode.Done:
					return "DONE";
				case LaunchStatusCode.Delayed:
					return "DELAYED";
                case LaunchStatusCode.Restarting:
                    return "RESTARTING";
				default:
					return "ERROR";
			}
		}

        /// <summary>
        /// Performs the launch call ahead of the ICA download. On success it caches the ICA bytes
        /// under CTX_Application so that LaunchIca can return them without a second launch.
        /// </summary>
        public ActionResult Launcher(string CTX_Application, string CsrfToken, string LaunchId)
		{
            InternalResourceData internalResource;
            DaSessionState.ResourcesCache.TryGetValue(CTX_Application, out internalResource);
            ResourceInfo resourceInfo = internalResource == null ? null : internalResource.ResourceInfo; 
            ResourcesViewData viewData = new ResourcesViewData();
            viewData.Success = false;

            // A resource that is not in the cache is marked as an error, and the view gets no
            // model.
            if (null == resourceInfo)
			{
				DaSessionState.LaunchStatus = LaunchStatusCode.Error;
                return View();
			}
			try
			{
				ResourcesClient client = DaSessionState.ResourcesClient;
                string awtToken = DaSessionState.AuthManager.GetTokenString(DaSessionState.ResourcesServiceUrl);
                // A retry URL from an earlier Retry result takes precedence, so a delayed launch
                // continues instead of starting over.
                string launchUrl = resourceInfo.IcaLaunchRetryUrl ?? resourceInfo.IcaLaunchUrl;

                Obrotro.DeliveryServicesClients.Resources.LaunchRet launchRet = client.Launch(
                    launchUrl,
                    awtToken,
                    Request.UserHostAddress,
                    DeviceId,
                    false,
                    resourceInfo.Title.Replace(" ", "%20"),
                    null,
                    DESKTOP_APPLIANCE_ICA_TEMPLATE,
                    LAUNCHER);

                // A challenge from the service counts as an error and cancels any pending retry.
                if (launchRet.Challenge != null)
                {
                    DaSessionState.LaunchStatus = LaunchStatusCode.Error;
                    resourceInfo.IcaLaunchRetryUrl = null;
                }
                else if (launchRet.LaunchResult != null)
                {
                    if (launchRet.LaunchResult.Status  == LaunchResultDto.LaunchStatus.Success )
                    {
                        resourceInfo.IcaLaunchRetryUrl = null;
                        byte[] icaFile = System.Text.Encoding.UTF8.GetBytes(launchRet.LaunchResult.ResultDetail.Ica);
                        // Replaces any earlier entry for the same app. The insertion time lets
                        // LaunchIca reject bytes older than 200 seconds.
                        DaSessionState.IcaFileCache[CTX_Application] = new IcaFileCacheEntry()
                        {
                            CacheInsertionTime = DateTime.Now,
                            IcaFileBytes = icaFile
                        };
                        viewData.Success = true;
                    }
                    else if (launchRet.LaunchResult.Status == LaunchResultDto.LaunchStatus.Retry)
                    {
                        // The retry URL and interval are kept so the next Launcher call for this
                        // resource resumes through the retry URL; GetLaunchStatus reports the
                        // interval.
                        resourceInfo.IcaLaunchRetryUrl = launchRet.LaunchResult.ResultDetail.Retry.Url;
                        DaSessionState.LaunchStatus = LaunchStatusCode.Delayed;
                        DaSessionState.PollIntervalSeconds = launchRet.LaunchResult.ResultDetail.Retry.After;
                    }
                    else
                    {
                        // Any other status is a failure. The retry is cleared, and the error key
                        // comes from the service's details.
                        resourceInfo.IcaLaunchRetryUrl = null;
                        DaSessionState.LaunchStatus = LaunchStatusCode.Error;
                        SetLaunchErrorMessage(launchRet.LaunchResult.ResultDetail);
                    }
                }
			}
			catch (Exception ex)
			{
				Logger.LogLaunchFailure(ex);
				DaSessionState.LaunchStatus = LaunchStatusCode.Error;
				// Kill any retry in progress:
                resourceInfo.IcaLaunchRetryUrl = null;
			}

            // Safari on Mac, IE etc. can have artifacts with large ICO file downloads
			viewData.IcoLaunch = Request.UserAgent.Contains("MSIE") || Request.UserAgent.Contains("Internet Explorer") || Request.UserAgent.Contains("Trident/");

			// The app id and title are path-encoded, LaunchId and CsrfToken are appended as given,
			// and remaining spaces become %20. For example, id "Desk 1", title "My Desk", LaunchId
			// "7" and token "t" give
			// "LaunchIca?CTX_Application=Desk%201&LaunchId=7&AppFriendlyNameURLEncoded=My%20Desk&CsrfToken=t&CTX_UID=1".
			string launchIcaUrl = ("LaunchIca?"
				+ "CTX_Application=" + System.Web.HttpUtility.UrlPathEncode(CTX_Application)
				+ "&LaunchId=" + LaunchId
                + "&AppFriendlyNameURLEncoded=" + System.Web.HttpUtility.UrlPathEncode(resourceInfo.Title)
                + "&CsrfToken=" + CsrfToken
				+ "&CTX_UID=1").Replace(" ", "%20");

            viewData.LaunchUrl = launchIcaUrl;
            viewData.LaunchErrorUrl = "LaunchError";
            
            return View(viewData);
		}

		/// <summary>
		/// Response caching follows the LaunchInfoCache profile defined in configuration.
		/// </summary>
		[OutputCache(CacheProfile = "LaunchInfoCache", Order=5)]
		public ActionResult LaunchIca(
				string CTX_Application,
                string LaunchId,
                string AppFriendlyNameURLEncoded,
                string CsrfToken,
                string CTX_UID
            )
		{
            InternalResourceData internalResource;
            DaSessionState.ResourcesCache.TryGetValue(CTX_Application, out internalResource);
            ResourceInfo resourceInfo = internalResource == null ? null : internalResource.ResourceInfo; 

            // An unknown resource ends with an empty body and the error status.
            if (null == resourceInfo)
			{
				DaSessionState.LaunchStatus = LaunchStatusCode.Error;
				return new EmptyResult();
			}

            IcaFileCacheEntry icaFileCacheEntry;
            DaSessionState.IcaFileCache.TryGetValue(CTX_Application, out icaFileCacheEntry);
            if (null != icaFileCacheEntry)
            {
                // The entry is removed before its age is checked, so cached bytes are served at
                // most once. With insertion at time t, a request at t+199 s gets them, while one
                // at t+200 s or later launches afresh.
                DaSessionState.IcaFileCache.Remove(CTX_Application);
                if (icaFileCacheEntry.CacheInsertionTime.AddSeconds(200) > DateTime.Now)
                {
                    DaSessionState.LaunchStatus = LaunchStatusCode.Done;
                    return new FileContentResult(icaFileCacheEntry.IcaFileBytes, "application/x-ica; charset=utf-8");
                }
            }

            // A fresh launch uses the base IcaLaunchUrl, never the retry URL, and the friendly
            // name from the query string.
            ResourcesClient client = DaSessionState.ResourcesClient;
            string awtToken = DaSessionState.AuthManager.GetTokenString(DaSessionState.ResourcesServiceUrl);
            Obrotro.DeliveryServicesClients.Resources.LaunchRet launchRet;
			try
			{
                launchRet = client.Launch(
                    resourceInfo.IcaLaunchUrl,
                    awtToken,
                    Request.UserHostAddress,
                    DeviceId,
                    false,
                    AppFriendlyNameURLEncoded,
                    null,
                    DESKTOP_APPLIANCE_ICA_TEMPLATE,
                    LAUNCHER);

                if (launchRet.Challenge != null)
				{
					DaSessionState.LaunchStatus = LaunchStatusCode.Error;
				}
				else 
				{ 
					DaSessionState.LaunchStatus = MapLaunchStatusCode(launchRet.LaunchResult.Status);
					// The poll interval comes from the service only on Retry; every other status
					// resets it to 0.
					DaSessionState.PollIntervalSeconds = (launchRet.LaunchResult.Status != LaunchResultDto.LaunchStatus.Retry) ? 0 : launchRet.LaunchResult.ResultDetail.Retry.After;

					if (launchRet.LaunchResult.Status == LaunchResultDto.LaunchStatus.Success)
					{
                        byte[] icaFile = System.Text.Encoding.UTF8.GetBytes(launchRet.LaunchResult.ResultDetail.Ica);
                        // The fresh ICA file goes straight to the client and is not cached.
                        return new FileContentResult(icaFile, "application/x-ica; charset=utf-8");
					}
					else if (launchRet.LaunchResult.Status == LaunchResultDto.LaunchStatus.Failure)
					{
                        // Only Failure stores an error key; Retry returns empty and leaves the
                        // status Delayed.
                        SetLaunchErrorMessage(launchRet.LaunchResult.ResultDetail);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogLaunchFailure(ex);
				DaSessionState.LaunchStatus = LaunchStatusCode.Error;
			}
			// Every outcome except success returns no content and leaves its result in
			// DaSessionState.LaunchStatus.
			return new EmptyResult();
		}

		/// <summary>
		/// A restart-desktop remedy hint takes precedence over the error id. Known ids map to
		/// message keys, and any other id maps to GeneralAppLaunchError. For example, the hint
		/// together with id "UnavailableDesktop" gives DACGeneralErrorWithRestart.
		/// </summary>
		private void SetLaunchErrorMessage(LaunchResultDetails.LaunchResultDetailDto resultDetail)
		{
			bool suggestedRestart = resultDetail.RemedyHints.Any(s => s == REMEDY_HINT_RESTART_DESKTOP);
			DaSessionState.RestartSuggested = suggestedRestart;

			string launchErrorKey;
			if (suggestedRestart)
			{
				launchErrorKey = "DACGeneralErrorWithRestart";
			}
			else if (resultDetail.Error.Id == "UnavailableDesktop")
			{
				launchErrorKey = "DACLaunchHasFailed";
			}
			else if (resultDetail.Error.Id == "NoMoreActiveSessions")
			{
				launchErrorKey = "NoMoreActiveSessions";
			}
			else if (resultDetail.Error.Id == "AppRemoved")
			{
				launchErrorKey = "AppRemoved";
			}
			else if (resultDetail.Error.Id == "WorkstationInMaintenance")
			{
				launchErrorKey = "WorkstationInMaintenance";
			}
            else if (resultDetail.Error.Id == "CouldNotConnectToWorkstation")
            {
                launchErrorKey = "CouldNotConnectToWorkstation";
            }
            else
			{
				launchErrorKey = "GeneralAppLaunchError";
			}

			DaSessionState.LaunchErrorKey = launchErrorKey;
		}

		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult LaunchError(string errorKey, string errorArg)
		{
			// The status becomes Error for every key; only the two keys below are also logged with
			// the user name.
			DaSessionState.LaunchStatus = LaunchStatusCode.Error;
			switch (errorKey)
			{
				case "DACIcaLaunchError":
					Logger.LogClientIndicatedIcaLaunchError(DaSessionState.AuthManager.LogonUsername);
					break;
				case "DACObjectLaunchZoneError":
					Logger.LogClientIndicatedLaunchZoneError(DaSessionState.AuthManager.LogonUsername);
					break;
				default:
					break;
			}
			return new EmptyResult();
		}

		/// <summary>
		/// Success maps to Done and Retry maps to Delayed; every other status maps to Error.
		/// </summary>
		private static LaunchStatusCode MapLaunchStatusCode(LaunchResultDto.LaunchStatus launchStatus)
		{
			switch (launchStatus)
			{
				case LaunchResultDto.LaunchStatus.Success:
					return LaunchStatusCode.Done;
				case LaunchResultDto.LaunchStatus.Retry:
					return LaunchStatusCode.Delayed;
			}
			return LaunchStatusCode.Error;
		}

		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult PowerOff()
		{
            // Falls back to the first desktop by title when nothing was selected in this session.
            ResourceInfo selectedResource = DaSessionState.SelectedResource ?? GetSingleDesktopToLaunch();
			string restartErrorKey = null;
            ResourcesViewData viewData = new ResourcesViewData();

			if (selectedResource == null)
			{
				restartErrorKey = "DACNoDesktopForUser";
			}
			else if (string.IsNullOrEmpty(selectedResource.MachinePowerOffUrl))
			{
				restartErrorKey = "RestartDisabled";
			}
			else
			{
				ResourcesClient client = DaSessionState.ResourcesClient;
				string awtToken = DaSessionState.AuthManager.GetTokenString(DaSessionState.ResourcesServiceUrl);
				// Clears any pending retry before the power-off, so a later Launcher call starts
				// from IcaLaunchUrl.
				selectedResource.IcaLaunchRetryUrl = null;
				try
				{
                    Obrotro.DeliveryServicesClients.Resources.PowerOffRet powerOffRet =
                            client.PowerOff(
                                selectedResource.MachinePowerOffUrl,
                                awtToken,
                                Request.UserHostAddress,
                                DeviceId,
                                null);

                    if (powerOffRet.PowerOffResult.Status != MachinePowerOffResultDto.MachinePowerOffStatus.Success)
                    {
                        // Any non-success starts as RestartFailed, and the checks below refine it
                        // by error id.
                        restartErrorKey = "RestartFailed";
                        // now take care of known errors
                        if (powerOffRet.PowerOffResult.ErrorIdSpecified)
                        {
                            // These two ids leave no error key, so they end in Restarting status
                            // the same way a success does.
                            if ((powerOffRet.PowerOffResult.ErrorId == "no-machine") || (powerOffRet.PowerOffResult.ErrorId == "operation-in-progress") )
                            {
                                restartErrorKey = null;  // ignore these errors because shutdown has begun.
                            }
                            else if (powerOffRet.PowerOffResult.ErrorId == "in-maintenance-mode")
                            {
                                restartErrorKey = "WorkstationInMaintenancePowerOff";
                            }
                        }
                    }
				}
				catch (Exception ex)
				{
					Logger.LogPowerOffFailure(ex);
					restartErrorKey = "RestartFailed";
				}
			}

			// A null key means the power-off was accepted. GetLaunchStatus then reports
			// RESTARTING.
			if (restartErrorKey == null)
			{
				DaSessionState.LaunchStatus = LaunchStatusCode.Restarting;
                viewData.Success = true;
			}
            else
            {
                DaSessionState.LaunchStatus = LaunchStatusCode.Error;
                viewData.Success = false;
                viewData.MessageKey = restartErrorKey;
                viewData.Message = GetEncodedMessage(restartErrorKey);
            }
			return View(viewData);
		}

    }
}
