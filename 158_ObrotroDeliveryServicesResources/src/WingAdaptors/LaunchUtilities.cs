/*
 * Turns a launch request for a resource into a launch result: a signed ICA file, a RAD file that
 * may carry an ICA file, a delayed result to retry later, or a failure with a message key.
 * IcaLaunchBestResult walks every resource that matches an id and calls IcaLaunch on each until
 * one gives a terminal result. IcaLaunch and RadeLaunch first copy the caller's LaunchSettings
 * into the request's access preferences. They then run the resource's launch behaviour and build
 * the client files from the returned launch info through ConvertToICAFile and ConvertToRADFile.
 * Exceptions are turned into results by the Delayed/Failed helpers, so callers mostly get a result
 * rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wi.config;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning;
using InternalAPI.MPSSourceApi;
using ColorDepth = com.obrotro.wing.types.ColorDepth;
using AudioQuality = com.obrotro.wing.types.AudioQuality;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Stateless helpers. The only static state is the tracer, two string constants and the set of
    /// launch error keys that let a multi-resource launch try the next resource.
    /// </summary>
    public static class LaunchUtilities
    {
        /// <summary>
        /// Value of the request's RADE session URL that means "use the configured default";
        /// GenerateRadeFile compares it ignoring case.
        /// </summary>
        private const string AutoSessionUrlValue = "auto";
        /// <summary>
        /// Encoding name written into every generated ICA file by GenerateIcaFile.
        /// </summary>
        private const string IcaUtf8EncodingValue = "UTF8";
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper.Tracer;

        /// <summary>
        /// Launches the first suitable resource found for an id and reports how the search ended.
        /// The result is in bestResult only when LaunchResult is returned. Disabled resources are
        /// skipped, and the launchability check runs once, against the first enabled resource.
        /// Non-terminal failures let the loop go on, and the first result seen is kept as a
        /// fallback. For example, if the first resource fails with "WorkstationInMaintenance" and
        /// the second succeeds, the success is returned; if every one fails that way, the first
        /// failure is returned.
        /// </summary>
        public static LaunchBestResultStatus IcaLaunchBestResult(IRequestWrapper request, string id, LaunchSettings settings, DateTime metricsStartTime, string retryKey, Func<ResourceWrapper, bool> isLaunchable, out LaunchResult bestResult, string retryIdHint = null)
        {
            bestResult = null;
            bool foundDisabled = false;
            bool launchabilityChecked = false;
            // When a retry hint is given, only that resource id is looked up instead of the
            // aggregated id. This is how a retry of an aggregated launch goes back to the resource
            // that asked for the delay.
            foreach (var resource in ResourceUtilities.GetAllResourcesForIdLazy(request, retryIdHint ?? id, true))
            {
                // Skip resource if he is disabled
                if (!resource.Enabled)
                {
                    Tracer.WriteWarning("Ignoring launch request for disabled resource: '{0}'", resource.Resource.GetId());
                    // Remembered so that an empty search can be reported as NotEnabled rather than
                    // NotFound.
                    foundDisabled = true;
                    continue;
                }
                if (!launchabilityChecked)
                {
                    // Set before the check so that later resources skip it; a refusal returns
                    // NotLaunchable at once, with bestResult still null.
                    launchabilityChecked = true;
                    // Skip if isLaunchable==false
                    if (!isLaunchable(resource))
                    {
                        Tracer.WriteWarning("Ignoring launch request for unsubscribed resource: '{0}'", id);
                        return LaunchBestResultStatus.NotLaunchable;
                    }
                }

                var result = IcaLaunch(request, resource.Resource, settings, metricsStartTime, retryKey);

                // Keeps the first result so that something is returned even if every resource
                // fails in a non-terminal way.
                bestResult = bestResult ?? result;

                // abort aggregated launch if we found something permanently successful
                if (IsTerminalMultiSiteLaunchResult(result))
                {
                    // For an aggregated id, a delayed result is tagged with the concrete resource
                    // id. The caller can then pass it back as retryIdHint, and the retry reaches
                    // the same resource rather than starting over.
                    if (AggregatedResourceId.IsAggregationId(id))
                    {
                        var delayedResult = result as LaunchDelayed;
                        if (delayedResult != null)
                        {
                            delayedResult.AggregatedResourceRetry = true;
                            delayedResult.AggregatedResourceRetryIdHint = resource.Resource.GetId();
                        }
                    }

                    bestResult = result;
                    break;
                }
            }


            if (bestResult == null)
            {
                // A retry of an aggregated launch whose hinted resource is gone or not allowed
                // becomes a delayed result marked as an aggregated retry, so the caller retries
                // against the aggregated id without the hint.
                if (retryIdHint != null)
                {
                    Tracer.WriteWarning("Aggregated LaunchIca request with missing/unauthorised retry resource '{0}', returning aggregated resource for retry: {1}", retryIdHint, id);

                    bestResult = DelayedLaunchResult(new RetryRequiredException(new TransactionStatusException("ResourceUnavailable")), true);
                }
                else
                {
                    Tracer.WriteWarning("LaunchIca request with missing/unauthorised id: {0}", id);
                    // No resources at all gives NotFound; only disabled ones gives NotEnabled.
                    return foundDisabled ? LaunchBestResultStatus.NotEnabled : LaunchBestResultStatus.NotFound;
                }
            }

            return LaunchBestResultStatus.LaunchResult;
        }

        /// <summary>
        /// Any result that is not a LaunchFailed counts as terminal, and so does a failure whose
        /// message key is not in nonTerminalLaunchErrorKeys. Only those listed keys let
        /// IcaLaunchBestResult try the next resource.
        /// </summary>
        private static bool IsTerminalMultiSiteLaunchResult(LaunchResult result)
        {
            var failed = result as LaunchFailed;
            return failed == null || !nonTerminalLaunchErrorKeys.Contains(failed.MessageKey);
        }

        /// <summary>
        ///   Processes an IcaLaunch for a specific resource
        /// </summary>
        /// <param name="request">The context holding the launch parameters</param>
        /// <param name="resource">The resource that has been requested</param>
        /// <param name="launchSettings">Object holding information about ica launch parameters sent over http</param>
        /// <param name="metricsStartTime">The time at which launch started</param>
        /// <param name="retryKey">The key used to uniquely identify parallel launch attempts.</param>
        public static LaunchResult IcaLaunch(IRequestWrapper request, Resource resource,
            LaunchSettings launchSettings, DateTime metricsStartTime, string retryKey = null)
        {
            // The performance counter is disposed on every return path, including the early
            // failure and the catch blocks.
            using (var perfCounter = new IcaLaunchCounter())
            {
                var metrics = new MetricsHolder();
                // Timing starts at the caller's start time, not now, so the page duration includes
                // work done before this call. GenerateIcaFile ends the timing just before it
                // writes the metrics into the file.
                metrics.StartMetricTiming(Metrics.LAUNCH_PAGE_DURATION, metricsStartTime);
                // The request's access preferences are set from the settings before the launch
                // behaviour is asked to launch with request.Context.
                UpdateAccessPrefs(request.GetAccessPrefs(), launchSettings, resource, request);

                var launch = resource.GetLaunch();
                if (launch == null)
                {
                    // This is a fairly fundamental wi configuration issue: Obrotro.MPS.Application is missing, no use retrying.
                    Tracer.WriteWarning("Resource has no launch behaviour, unable to launch.");
                    return FailedLaunchResult("GeneralAppLaunchError");
                }
                try
                {
                    // Configured defaults are applied inside the try and overwrite the caller's
                    // client type and template. Because this changes the shared LaunchSettings
                    // object, later resources in IcaLaunchBestResult see the same overwritten
                    // values.
                    ApplyIcaLaunchDefaults(launchSettings);
                    // The retry key is copied only when non-empty, so that launch attempts
                    // belonging to the same retry can be matched up.
                    var icaParams = new AppLaunchParams(launchSettings.ClientType) { IcaTemplate = launchSettings.Template };
                    if (!string.IsNullOrEmpty(retryKey))
                    {
                        icaParams.LaunchRetryKey = retryKey;
                    }

                    String nameOfSource = resource.GetNameOfSource();
                    if (request.Context.OperationCache != null)
                    {
                        // Records which source the resource came from in the per-operation cache,
                        // keyed by the gateway configuration's source farm name, only when a cache
                        // exists.
                        request.Context.OperationCache[OptimalGatewayForFarmsConfiguration.SourceFarmName] = nameOfSource;
                    }

                    // The cast assumes an ICA launch returns AppLaunchInfo; any other type throws
                    // InvalidCastException, which the general catch turns into a failed result.
                    AppLaunchInfo launchInfo = (AppLaunchInfo)launch.Launch(new Dictionary<object, object>(), request.Context, icaParams);

                    // The launch info reports these durations in milliseconds; they are stored as
                    // TimeSpans and later written into the ICA file.
                    metrics.SetMetricDuration(Metrics.NAME_RESOLUTION_DURATION, TimeSpan.FromMilliseconds(launchInfo.NameResolutionDuration));
                    metrics.SetMetricDuration(Metrics.TICKET_REQUEST_DURATION, TimeSpan.FromMilliseconds(launchInfo.TicketRequestDuration));
                    var ticketCache = TicketCacheUtilities.GetTicketCacheForOperation(request.Context);

                    // The ticket cache for this operation supplies the logon tickets that go with
                    // the successful result.
                    return SuccessfulLaunchIcaResult(GenerateIcaFile(icaParams, launchInfo, launchSettings, metrics), ticketCache);
                }
                catch (RetryRequiredException retryException)
                {
                    // This is (hopefully) quasi-normal behaviour.
                    return DelayedLaunchResult(retryException);
                }
                catch (ResourceUnavailableException unavailable)
                {
                    // A retry request wrapped inside an unavailability exception is still treated
                    // as a delay; without a nested retry it is a plain failure.
                    var retryException = unavailable.GetNestedExceptionOfType<RetryRequiredException>();
                    // NOTE: This is just a special case because DX passes a weird status and this is widely supported.
                    return retryException != null ? DelayedLaunchResult(retryException) : FailedLaunchResult(unavailable);
                }
                catch (Exception exception)
                {
                    // Any other exception becomes a failure whose message key comes from
                    // ErrorCodes and whose remedy hints come from the exception.
                    return FailedLaunchResult(exception);
                }
            }
        }

        /// <summary>
        /// Applies registered ICA launch defaults over the caller's settings. With no registered
        /// configuration, or with a null field, the caller's value stays.
        /// </summary>
        private static void ApplyIcaLaunchDefaults(LaunchSettings launchSettings)
        {
            var defaults = ServiceLocation.GetInstanceOrDefault<IcaLaunchDefaultsConfiguration>();
            if (defaults == null)
            {
                return;
            }

            if (defaults.ClientType != null)
            {
                launchSettings.ClientType = defaults.ClientType;
            }

            if (defaults.TemplateName != null)
            {
                launchSettings.Template = defaults.TemplateName;
            }
        }

        /// <summary>
        ///   Processes an RadeLaunch for a specific resource
        /// </summary>
        /// <param name="request">The context holding the launch parameters</param>
        /// <param name="resource">The resource that has been requested</param>
        /// <param name="launchSettings">Object holding information about ica launch parameters sent over http</param>
        /// <param name="defaultRadeSessionUrl">System configured RADE session URL</param>
        /// <returns>The launch result.</returns>
        public static LaunchResult RadeLaunch(IRequestWrapper request, Resource resource,
            LaunchSettings launchSettings, string defaultRadeSessionUrl)
        {
            // Works like IcaLaunch, but asks for a streamed RADE launch as well as an ICA launch
            // and returns them together in a RAD file. Unlike IcaLaunch it records no metrics and
            // passes no retry key.
            using (var perfCounter = new RadeLaunchCounter())
            {
                UpdateAccessPrefs(request.GetAccessPrefs(), launchSettings, resource, request);

                var launch = resource.GetLaunch();
                if (launch == null)
                {
                    // Same failure key as IcaLaunch when the resource has no launch behaviour.
                    return FailedLaunchResult("GeneralAppLaunchError");
                }
                try
                {
                    // Holds the RADE failure so that it can be rethrown only if the ICA fallback
                    // also produced nothing.
                    Exception radeException = null;

                    RADFile radFile = null;
                    ICAFile icaFile = null;

                    try
                    {
                        // try this first to avoid side effects from the ICA/RETA support if it fails, 
                        // e.g. extra audit logs by WIPathLaunchEvents for Web, ie for ICA launch after RADE launch, or 
                        // tickets requests in LogonTickets for Gateway wich then doesn't have the right RETA tickets for the main ICA launch after RADE launch
                        var radeLaunchParams = new AppLaunchParams(ClientType.RADE) { SupportOfflineStreamingLaunch = true };
                        // The cast assumes a RADE launch returns StreamedAppLaunchInfo; a mismatch
                        // counts as a RADE failure.
                        StreamedAppLaunchInfo StreamedLaunchInfo = (StreamedAppLaunchInfo)launch.Launch(new Dictionary<object, object>(), request.Context, radeLaunchParams);
                        radFile = GenerateRadeFile(request, StreamedLaunchInfo, defaultRadeSessionUrl);
                    }
                    catch (Exception exRade)
                    {
                        radeException = exRade;
                    }

                    // try ICA Launch to get session information
                    try
                    {
                        // ICA_30 client type ensures RADE is not the fallback
                        var icaLaunchSettings = new AppLaunchParams(ClientType.ICA_30);

                        // signal RADE was possible, but avoid using a TRF template that contains RADE specific settings 
                        if (radFile != null) icaLaunchSettings.PrimaryClientType = ClientType.RADE;

                        // The ICA launch here uses fresh parameters, not the caller's client type
                        // or template; launchSettings is used only for the file overrides in
                        // GenerateIcaFile. Passing null metrics skips the timing step.
                        var launchInfo = (AppLaunchInfo)launch.Launch(new Dictionary<object, object>(), request.Context, icaLaunchSettings);
                        icaFile = GenerateIcaFile(icaLaunchSettings, launchInfo, launchSettings, null);
                    }
                    catch (Exception exIca)
                    {
                        // ICA failures on this path are only traced; the RADE exception, if any,
                        // decides the outcome.
                        Tracer.WriteVerbose("Ignoring ica exception (from rade fall back): {0}", exIca);
                    }

                    // Both launches failed. The RADE exception is rethrown, so the catches below
                    // classify it as a delay or a failure.
                    if (radFile == null && icaFile == null && radeException != null)
                    {
                        throw radeException;
                    }

                    // RADE failed but ICA worked: a RAD file carrying only the remove flag is
                    // built, so the result is still a RADE success that wraps the ICA file.
                    if (radFile == null)
                    {
                        radFile = new RADFile();
                        radFile.setValue(RADFile.VALNAME_REMOVE_RAD_FILE, RADFile.VALUE_YES);
                    }

                    // When RADE succeeded but ICA failed, icaFile is null here and the RAD file is
                    // serialized without it.
                    return SuccessfulLaunchRadeResult(radFile, icaFile);
                }
                catch (RetryRequiredException retryException)
                {
                    return DelayedLaunchResult(retryException);
                }
                catch (ResourceUnavailableException unavailable)
                {
                    var retryException = unavailable.GetNestedExceptionOfType<RetryRequiredException>();
                    // NOTE: This is just a special case because DX passes a weird status and this is widely supported.
                    return retryException != null ? DelayedLaunchResult(retryException) : FailedLaunchResult(unavailable);
                }
                catch (Exception exception)
                {
                    return FailedLaunchResult(exception);
                }
            }
        }

        /// <summary>
        /// Builds the ICA file from launch info and then applies per-request overrides. The order
        /// matters: launch info first, then the template's IcaOverride, then title, launcher and
        /// the desktop viewer from the settings. Values set later win over earlier ones.
        /// </summary>
        private static ICAFile GenerateIcaFile(AppLaunchParams launchParams,
             AppLaunchInfo launchInfo, LaunchSettings launchSettings, MetricsHolder metricsHolder)
        {
            var isDesktop = launchInfo.IsDesktop;

            // Unpublished desktop always have seamless mode LAUNCHINFO, never have protected mode, and never have real pub size
            //     For unpublished, seamless means always launch fullscreen.
            if (isDesktop && launchInfo.DisplaySize.isSeamless())
            {
                // Changes the launch info in place before the conversion. An unpublished desktop
                // reported as seamless takes its published size, or full screen when that is
                // missing or also seamless.
                launchInfo.IsProtected = false;
                AppDisplaySize pubSize = launchInfo.PublishedDisplaySize;
                if (pubSize == null || pubSize.isSeamless())
                {
                    pubSize = AppDisplaySize.fromFullScreen();
                }
                launchInfo.DisplaySize = pubSize;
            }

            // No defaults file is used; the launch parameters' ICA override is merged over the
            // converted values.
            ICAFile icaFile = ConvertToICAFile(launchInfo, null, launchParams.IcaOverride);

            // For passthrough, set autologon here, since http request locked the RetryRequiredException;
            // At launch time, webauth knowledge with no more retries is irrelevant -- forcing autologon here is logical,
            //     based on the fact that the ticket says that's the authentication method.
            if (launchInfo.UsePassthroughAuth)
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_AUTOLOGON_ALLOWED, ICAConstants.VALUE_ON);

            // Every file is marked as UTF-8 so that names, titles and credentials are read with
            // that encoding.
            icaFile.setICAEncoding(IcaUtf8EncodingValue);

            // Don't default show desktop viewer if not set
            string showDesktopViewer = icaFile.getValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR);

            // The connection bar is added only for desktops whose launch info and overrides left
            // it unset, and only when the request asked for the desktop viewer. A null
            // ShowDesktopViewer counts as false.
            if (showDesktopViewer == null && isDesktop)
            {
                if (launchSettings.ShowDesktopViewer.GetValueOrDefault(false))
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR,
                                     ICAConstants.VALUE_CONNECTION_BAR_ENABLED);
            }

            // Override the title from ICA file if resource is a desktop
            if (launchSettings.Title != null)
            {
                // The requested title replaces the friendly name that the conversion wrote.
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TITLE, launchSettings.Title);
            }

            // Override the launch source if provided in Launch settings. This is case for Store Manager, which forces it to 'Store'.
            if (launchSettings.Launcher != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LAUNCHER, launchSettings.Launcher);
            }

            // Null on the RADE path, so metrics are only recorded for plain ICA launches.
            if (metricsHolder != null)
            {
                // Ends the page timing started in IcaLaunch and writes all collected durations
                // into the file.
                metricsHolder.EndMetricTiming(Metrics.LAUNCH_PAGE_DURATION, SystemTime.Now);
                IcaFileMetricsUtilities.ApplyMetrics(icaFile, metricsHolder);
            }

            return icaFile;
        }

        /// <summary>
        /// Copies the defaults when given, writes the launch info over them, then applies the
        /// overrides, so the overrides take precedence. Null defaults start from an empty file.
        /// </summary>
        public static ICAFile ConvertToICAFile(AppLaunchInfo launchInfo, ICAFile defaults, ICAFile overrides)
        {
            ICAFile icaFile = defaults == null ? new ICAFile() : new ICAFile(defaults);
            UpdateIcaFileWithLaunchInfo(icaFile, launchInfo);
            icaFile.overrideWith(overrides);

            return icaFile;
        }

        /// <summary>
        /// Writes every field derived from the launch info into the given file. It can throw for a
        /// bad SSL relay address, display size or proxy type; the launch methods catch this and
        /// return a failed result. It also stores the session sharing key back into launchInfo.
        /// </summary>
        private static void UpdateIcaFileWithLaunchInfo(ICAFile icaFile, AppLaunchInfo launchInfo)
        {
            // The internal name is used twice: as the application name and, with a leading '#', as
            // the initial program. For example "Notepad" gives "#Notepad".
            icaFile.setAppName(launchInfo.InternalName);

            if (launchInfo.FriendlyName != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TITLE,
                                 launchInfo.FriendlyName);
            }

            icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                             ICAConstants.VALNAME_TRANSPORT_DRIVER, ICAConstants.VALUE_TRANSPORT_DRIVER_TCPIP);

            icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                             ICAConstants.VALNAME_ADDRESS, launchInfo.ServerAddress.toICAAddress());

            icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                             ICAConstants.VALNAME_INITIAL_PROGRAM, "#" + launchInfo.InternalName);

            // When the client name must not be sent it is removed, which also clears a value that
            // came from a defaults file.
            if (launchInfo.IncludeClientName)
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_CLIENT_NAME, launchInfo.ClientName);
            else
                icaFile.removeValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_CLIENT_NAME);

            string launchReference = launchInfo.LaunchReference;
            if (!String.IsNullOrEmpty(launchReference))
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LAUNCH_REFERENCE,
                                 launchReference);

            // Credentials and authentication flags are written here, before the display and
            // transport settings.
            SetAuthenticationData(launchInfo, icaFile);

            String colorDepthStr = launchInfo.ColorDepth.ToICAString();
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_COLOR,
                             colorDepthStr);

            SetAppWindowSize(icaFile, launchInfo.DisplaySize);

            AudioQuality audioQuality = launchInfo.AudioQuality;
            // A null quality is not OFF, so audio is turned on with no bandwidth limit. OFF turns
            // audio off and writes no limit.
            bool audioIsEnabled = (audioQuality != AudioQuality.OFF);
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLIENT_AUDIO,
                             ICAConstants.boolToIcaConstant(audioIsEnabled));

            String audioBwString = (audioQuality == null) ? null : audioQuality.toICAString();
            if (audioIsEnabled && audioBwString != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                 ICAConstants.VALNAME_AUDIO_BANDWIDTH_LIMIT, audioBwString);
            }

            // The command line is stored through the long command line helper rather than as a
            // plain value.
            icaFile.setLongCommandLine(launchInfo.CommandLine);

            EncryptionLevel encryptLevel = launchInfo.EncryptionLevel;

            // Nothing is written for a null or BASIC level, so the client uses its own default.
            if (encryptLevel != null &&
                !EncryptionLevel.BASIC.Equals(encryptLevel))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_ENCRYPTION_SESSION_LEVEL,
                                 encryptLevel.toICAString());
            }

            // With SSL on, a relay address is required; without one, an exception ends the
            // conversion.
            if (launchInfo.SSLEnabled)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SSL_ENABLE,
                                 ICAConstants.VALUE_ON);

                if (null != launchInfo.SSLAddress)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                     ICAConstants.VALNAME_SSL_PROXY_HOST, launchInfo.SSLAddress.toICAAddress());
                }
                else
                {
                    throw new Exception("ConvertToICAFile had bad SSL Relay address");
                }

                // always set these -- these are just additional parameters for situations where
                // SSL is jumping around HTTP proxies (needs HTTP handshake)
                icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                 ICAConstants.VALNAME_BROWSER_PROTOCOL,
                                 ICAConstants.VALUE_BROWSER_PROTOCOL_HTTPONTCP);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                 ICAConstants.VALNAME_HTTP_BROWSER_ADDRESS,
                                 ICAConstants.VALUE_HTTP_BROWSER_ADDRESS_DISABLE);

                // A missing connection mode writes no cipher or protocol. A mode with a null
                // cipher allows all ciphers, and one with a null protocol lets the protocol be
                // detected.
                SSLConnectionMode sslConnMode = launchInfo.SSLConnectionMode;
                if (sslConnMode != null)
                {
                    CipherSuite cipher = sslConnMode.Cipher;
                    string cipherStr = cipher == null ? ICAConstants.VALUE_SECURE_CHANNEL_CIPHER_ALL : cipher.ToICAString();
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                     ICAConstants.VALNAME_SSL_CIPHERS, cipherStr);

                    SSLProtocol protocol = sslConnMode.Protocol;
                    string protocolStr = (protocol == null) ? ICAConstants.VALUE_SECURE_CHANNEL_PROTOCOL_DETECT : protocol.ToICAString();
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                     ICAConstants.VALNAME_SECURE_CHANNEL_PROTOCOL, protocolStr);
                }
            }
            else
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SSL_ENABLE, ICAConstants.VALUE_OFF);
            }

            // Set Proxy server details    
            SetIcaProxySettings(launchInfo, icaFile, ICAConstants.SECTION_WFCLIENT);
            // The same proxy settings are written to both the client section and the application
            // section.
            SetIcaProxySettings(launchInfo, icaFile, ICAConstants.SECTION_APPLICATION);

            if (launchInfo.CGPEnabled)
            {
                // A ticketed server address turns on the CGP security ticket, but only when CGP is
                // enabled.
                if (launchInfo.ServerAddress is ServiceAddressTicket)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                     ICAConstants.VALNAME_CGP_SECURITY_TICKET, ICAConstants.VALUE_ON);
                }

                if (launchInfo.CGPAddress != null)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                     ICAConstants.VALNAME_CGP_ADDRESS, launchInfo.CGPAddress.toICAAddress());
                }
            }

            // The web socket port is written only when it parses as a positive 16-bit number;
            // anything else is traced and left out.
            string port = launchInfo.WebSocketPort;
            if (port != null)
            {
                if (IsValidPort(port))
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_WEB_SOCKET_PORT, port);
                }
                else
                {
                    Tracer.WriteInformation("The value {0} is not a valid web socket port. The ica field {1} will not be set.", port,
                        ICAConstants.VALNAME_WEB_SOCKET_PORT);
                }
            }

            // Transport reconnect is turned off for ticketed server addresses and on for all
            // others.
            bool isTicket = launchInfo.ServerAddress is ServiceAddressTicket;
            icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_TRANSPORT_RECONNECT_ENABLED,
                ICAConstants.boolToIcaConstant(!isTicket));

            // Device flags are written only when the launch info gives them, so a null leaves any
            // defaults or later overrides in place.
            if (launchInfo.VirtualCOMPortEnabled != null)
            {
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_VIRTUAL_COM_PORT,
                                 ICAConstants.boolToIcaConstant(launchInfo.VirtualCOMPortEnabled));
            }

            // Make sure Seamless always has LOCAL keypass.
            KeyPassthroughOption keyPassthrough = launchInfo.DisplaySize.isSeamless() ?
                                                  KeyPassthroughOption.LOCAL : launchInfo.KeyPassthroughOption;

            // A seamless display always gets LOCAL key passthrough; otherwise the launch info's
            // option is used, and a null option writes nothing.
            if (keyPassthrough != null)
            {
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_TRANSPARENT_KEY_PASSTHROUGH,
                                 keyPassthrough.ToICAString());
            }

            if (launchInfo.COMPortMappingEnabled != null)
            {
                string comMappingStr = ICAConstants.boolToIcaConstant(launchInfo.COMPortMappingEnabled);
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_COM_ALLOWED,
                                 comMappingStr);
            }

            if (launchInfo.ClientPrinterPortMapping != null)
            {
                string cpmMappingStr = ICAConstants.boolToIcaConstant(launchInfo.ClientPrinterPortMapping);
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_CPM_ALLOWED,
                                 cpmMappingStr);
            }

            if (launchInfo.ClientPrinterSpooling != null)
            {
                string vslStr = ICAConstants.boolToIcaConstant(launchInfo.ClientPrinterSpooling);
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_VSL_ALLOWED,
                                 vslStr);
            }

            if (launchInfo.SpecialFolderRedirectionEnabled != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SPECIAL_FOLDER_REDIRECTION, ICAConstants.boolToIcaConstant(launchInfo.SpecialFolderRedirectionEnabled));
            }

            // When font smoothing is unspecified the client default is written.
            ClearTypeRemoting clearTypeRemoting = launchInfo.AllowFontSmoothing ?? ClearTypeRemoting.FONT_SMOOTHING_CLIENT_DEFAULT;
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_FONT_SMOOTHING_TYPE, clearTypeRemoting.toICAString());

            // && binds before ||, so the bar is enabled either for a desktop with the viewer on,
            // or whenever UseConnectionBar is true for any resource.
            if (launchInfo.IsDesktop && launchInfo.ShowDesktopViewer || launchInfo.UseConnectionBar == true)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR, ICAConstants.VALUE_CONNECTION_BAR_ENABLED);
            }

            if (launchInfo.IsDesktopRestartAllowed)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESKTOP_RESTART_ALLOWED, ICAConstants.VALUE_RESTART_ENABLED);
            }

            // New classic seamless requirement: HasClientHostedApps==true and UseRTWIMode==null are required to generate the three needed fields

            // Old seamless requirement: HasClientHostedApps was not boolean, it only enabled seamless for classic
            //     and apparently generated needed the old two seamless fields

            // Old seamless was originally based on this optimization:
            //     The exception to this is that if HasClientHostedApps==false, the RTWI should be 
            //     included if it's ON (i.e. if it's present at all, it will be set to ON).
            //     The XT client is smart enough to use another mechanism if unified seamless is turned off 
            //     already and we set the RTWI mode. However, if we don't set this, the XT client 
            //     reverts back to using the single decoder, which is much slower.
            // But the client appropriately sets unified seamless based on which ICAs are passed in, so HasClientHostedApps==false should no longer have any special meaning.

            if (launchInfo.HasClientHostedApps != null && launchInfo.UseRTWIMode != null)
            {
                // In most cases this third field SUPERSEDES the first two and client will look to it to determine whether ISA is supported
                if (launchInfo.HasClientHostedApps == true)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLIENT_HOSTED_APPS, ICAConstants.VALUE_ON);
                }
                if (launchInfo.UseRTWIMode == true)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_RTWI_MODE, ICAConstants.VALUE_ON);
                }
            }
            // Old seamless
            else if (launchInfo.HasClientHostedApps == true)
            {
                // HACK: Set Client Hosted Apps and RTWI Mode (based on ClientHostedApps setting), needed for desktop viewer and seamless.
                // But if launch contains HasClientHostedApps:null, either it's being used only to hide the desktop viewer or because it 
                //     doesn't support seamless. If the latter, we do not set the seamless fields or pass RTWI_MODE, because that was
                //     the original behaviour pre2.6, and client is designed to do unified seamless launches without it if appropriate.
                //     See also comment WING.MPS.ApplicationLaunch.GetApplicationLaunchInfo, where an default value of true that had crept in was removed
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLIENT_HOSTED_APPS, ICAConstants.VALUE_ON);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_RTWI_MODE, ICAConstants.VALUE_ON);
                // (formerly only set VALNAME_CLIENT_HOSTED_APPS, not RTWI)
                // BUG: this DOES NOT disable seamless if ClientHostedApps is off, because the XT client is smart enough to override and launch combined/parallel anyway.
            }
            // Legacy seamless (e.g. mps2.2- environment)
            else if (launchInfo.UseRTWIMode.GetValueOrDefault(false))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_RTWI_MODE, ICAConstants.VALUE_ON);
            }

            // A key already in the launch info is kept; otherwise a hashed key is generated and
            // saved back, so a second conversion of the same launch info reuses it.
            launchInfo.SessionSharingKey = launchInfo.SessionSharingKey ?? GenerateHashedSessionSharingKey(launchInfo);
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SESSIONSHARING_KEY, launchInfo.SessionSharingKey);
        }

        /// <summary>
        /// Accepts only strings that parse as a 16-bit signed number above zero. For example "8080"
        /// passes, while "0", "-1" and "40000" (out of range for Int16) are rejected.
        /// </summary>
        private static bool IsValidPort(string port)
        {
            if (port == null)
            {
                return false;
            }

            short portNumber;
            bool success = Int16.TryParse(port, out portNumber);
            return success && portNumber > 0;
        }

        /// <summary>
        /// Writes flags for passthrough, SSPI and smart card authentication. Only when none of the
        /// three is used does it write explicit credentials from the access token. Tokens that are
        /// neither tickets nor password based add no credentials.
        /// </summary>
        private static void SetAuthenticationData(AppLaunchInfo launchInfo, ICAFile icaFile)
        {
            AccessToken accessToken = launchInfo.AccessToken;

            if (launchInfo.UsePassthroughAuth)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                 ICAConstants.VALNAME_USE_LOCAL_USER_AND_PASSWORD, ICAConstants.VALUE_ON);
            }
            if (launchInfo.UseSSPIAuth)
            {
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT,
                                 ICAConstants.VALNAME_SSPI_ENABLED, ICAConstants.VALUE_ON);
            }
            if (launchInfo.UseSmartCardAuth)
            {
                // Smartcard passthrough for ICA session
                icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                 ICAConstants.VALNAME_DISABLE_CTRL_ALT_DEL, ICAConstants.VALUE_OFF);
            }
            if (!launchInfo.UsePassthroughAuth &&
                !launchInfo.UseSmartCardAuth &&
                !launchInfo.UseSSPIAuth)
            {
                // Ticket logon always writes the ticket value and type. With credential overlay,
                // the ticket's own domain and password are also written; without it, the domain
                // comes from the token's account, when there is one.
                if (accessToken is MPSAuthTicket)
                {
                    MPSAuthTicket ticket = (MPSAuthTicket)accessToken;
                    // For January release we overrite with the ticket
                    // domain to keep with compatbility. 
                    if (launchInfo.OverlayCredentialsWithTicket)
                    {
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                            ICAConstants.VALNAME_DOMAIN, ticket.TicketDomain);
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                             ICAConstants.VALNAME_CLEAR_PASSWORD, ticket.TicketPassword);
                    }
                    else 
                    {
                        AccountIdentity ticketAccount = accessToken.AccountIdentity;
                        if (ticketAccount != null)
                        {
                            icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                ICAConstants.VALNAME_DOMAIN, ticketAccount.getAuthority(string.Empty));
                        }                        
                    }
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                        ICAConstants.VALNAME_LOGON_TICKET, ticket.TicketValue);
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                        ICAConstants.VALNAME_LOGON_TICKET_TYPE, ticket.TicketType);
                }
                else if (accessToken is PasswordBasedToken)
                {
                    // Username, domain and scrambled password are written only when the token has
                    // an account identity; without one, no credentials go into the file.
                    PasswordBasedToken passwordBasedToken = (PasswordBasedToken)accessToken;
                    AccountIdentity accountIdentity = accessToken.AccountIdentity;
                    if (accountIdentity != null)
                    {
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                         ICAConstants.VALNAME_USERNAME,
                                         accountIdentity.getAccount(string.Empty));
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                         ICAConstants.VALNAME_DOMAIN,
                                         accountIdentity.getAuthority(string.Empty));
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION,
                                         ICAConstants.VALNAME_PASSWORD,
                                         ICAFile.scramblePassword(passwordBasedToken.Password));
                    }
                }
            }
        }

        /// <summary>
        /// Writes exactly one kind of window size: percentage, width and height in pixels, the full
        /// screen marker, or the seamless width and height. Any other kind of size throws.
        /// </summary>
        private static void SetAppWindowSize(ICAFile icaFile, AppDisplaySize displaySize)
        {
            if (displaySize.isPercentage())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SCREEN_PERCENT,
                                 displaySize.getPercentage().ToString());
            }
            else if (displaySize.isPixels())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_H_RES,
                                 displaySize.getWidth().ToString());
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_V_RES,
                                 displaySize.getHeight().ToString());
            }
            else if (displaySize.isFullScreen())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_H_RES,
                                 ICAConstants.VALUE_FULL_SCREEN);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_V_RES,
                                 ICAConstants.VALUE_FULL_SCREEN);
            }
            else if (displaySize.isSeamless())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_H_RES,
                                 displaySize.getWidth().ToString());
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_V_RES,
                                 displaySize.getHeight().ToString());
            }
            else
            {
                throw new Exception("ConvertToICAFile had an incorrect display size");
            }

            // Always emit TWI_MODE  (this also prevents fallback 'seamless on' if requesting window/percent)
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TWI_MODE, ICAConstants.boolToIcaConstant(displaySize.isSeamless()));
        }

        /// <summary>
        /// Writes proxy settings into one section. Nothing is written when there is no proxy
        /// specification or its type is null, and nothing when the type is CLIENT. HTTPS and SOCKS
        /// cast the specification to a direct proxy and SCRIPT to an auto-config proxy, so a
        /// different type of specification throws InvalidCastException.
        /// </summary>
        private static void SetIcaProxySettings(AppLaunchInfo launchInfo, ICAFile icaFile, string section)
        {
            ProxySpecification proxyInfo = launchInfo.NetworkProxy;
            ProxyType proxyType = null;

            if (proxyInfo != null)
            {
                proxyType = proxyInfo.ProxyType;
            }

            if (proxyType != null)
            {
                if (proxyType == ProxyType.CLIENT) // if the proxy is client-local, skip the rest
                {
                    return;
                }
                else if (proxyType == ProxyType.AUTO)
                {
                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_AUTO);
                }
                else if (proxyType == ProxyType.WPAD_AUTO) 
                {
                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_WPAD);
                }
                else if (proxyType == ProxyType.HTTPS)
                {
                    ServiceAddress address = ((DirectProxySpecification)proxyInfo).Address;

                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_HTTPS); 

                    // The port is added only when it was given. For example, host "proxy" with
                    // port 8080 gives "proxy:8080", and with no port just "proxy".
                    string addressString = address.Host;
                    if (address.Port != ServiceAddress.PORT_UNSPECIFIED)
                        addressString = addressString + ":" + address.Port;

                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_HOST, addressString);
                }
                else if (proxyType == ProxyType.NONE)
                {                    
                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_NONE);
                }
                else if (proxyType == ProxyType.SOCKS)
                {
                    ServiceAddress address = ((DirectProxySpecification)proxyInfo).Address;

                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_SOCKS);

                    string addressString = address.Host;
                    if (address.Port != ServiceAddress.PORT_UNSPECIFIED)
                        addressString = addressString + ":" + address.Port;

                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_HOST, addressString);

                    // various older (5.0-5.5) clients only had a subset of these fields for Direct proxies too
                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_ICA_SOCKS_PROTOCOL_VERSION, ICAConstants.VALUE_ICA_SOCKS_PROTOCOL_VERSION);
                    // The separate SOCKS host and port fields are also written, with port 1080
                    // when none was given.
                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_ICA_SOCKS_PROXY_HOST, address.Host);
                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_ICA_SOCKS_PROXY_PORT_NUMBER, address.Port == ServiceAddress.PORT_UNSPECIFIED ? "1080" : address.Port.ToString());
                }
                else if (proxyType == ProxyType.SCRIPT)
                {
                    string addressString = ((AutoConfigProxySpecification)proxyInfo).ConfigURL;

                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_SCRIPT);

                    icaFile.setValue(section,
                                     ICAConstants.VALNAME_PROXY_AUTO_CONFIG_URL, addressString);
                }
                else
                {
                    // An unknown proxy type throws, which makes the whole conversion fail.
                    throw new Exception("ConvertToICAFile had bad proxy type");
                }
            }
        }

        /// <summary>
        /// Generates a hashed SessionSharingKey based upon an applaunchinfo.
        /// SessionSharingKey is schemed as [appname-][bare|email-]usernameanddomain[-sessionpolicy]
        /// </summary>
        /// <param name="launchInfo">The application launch info</param>
        /// <returns>Hashed session sharing key.</returns>
        private static string GenerateHashedSessionSharingKey(AppLaunchInfo launchInfo)
        {
            // The key text comes from the launch info; the hash replaces it, and the plain text is
            // used only if the hash comes back null.
            string toBeHashed = launchInfo.generateSessionSharingKey();
            string output = GetSessionSharingKeyHash(toBeHashed);
            return output ?? toBeHashed;
        }

        /// <summary>
        /// Generates the SessionSharingKeyHash based upon the given string and returns its prefixed not prepended with a -
        /// </summary>
        /// <param name="stringToConvert">The string to convert to a hash</param>
        /// <returns>Hashed string prepended with a -</returns>
        private static string GetSessionSharingKeyHash(string stringToConvert)
        {
            string converted = GetCryptoHash(stringToConvert);
            if (converted != null)
            {
                // The dash is added only to a non-null hash; a null is passed on unchanged.
                converted = "-" + converted;
            }
            return converted;
        }

        /// <summary>
        /// Performs the cryptographic hash on the given string using SHA1 Crypto provider.
        /// </summary>
        /// <param name="stringToConvert">The string to hash.</param>
        /// <returns>The hashed Base64 encoded string.</returns>
        private static string GetCryptoHash(string stringToConvert)
        {
            // Hashes the UTF-8 bytes of the text. A SHA-1 digest is 20 bytes, so with standard
            // Base64 the key has 28 characters, 29 with the leading dash. The same input always
            // gives the same key.
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                byte[] hashbytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(stringToConvert));
                return new string(ObrotroCodec.b64Encode(hashbytes));
            }
        }

        /// <summary>
        /// Builds the RAD file from the streamed launch info, then adds the session URL and the
        /// remove flag.
        /// </summary>
        private static RADFile GenerateRadeFile(IRequestWrapper wrapper, StreamedAppLaunchInfo launchInfo, string defaultRadeSessionUrl)
        {
            RADFile radFile = ConvertToRADFile(launchInfo);

            String sessionUrl = wrapper.RADESessionUrl;
            // An empty session URL, or "auto" in any case, is replaced by the configured default.
            if (AutoSessionUrlValue.Equals(sessionUrl, StringComparison.InvariantCultureIgnoreCase) ||
               String.IsNullOrEmpty(sessionUrl))
            {
                sessionUrl = defaultRadeSessionUrl;
            }

            radFile.setValue(RADFile.VALNAME_SESSION_URL, sessionUrl);

            // The same remove flag is set on the placeholder RAD file in RadeLaunch, so every RAD
            // file returned carries it.
            radFile.setValue(RADFile.VALNAME_REMOVE_RAD_FILE, RADFile.VALUE_YES);

            return radFile;
        }

        /// <summary>
        /// Copies the streamed launch fields into a new RAD file one to one. The publisher name
        /// goes under the farm id key, and the license type is written only when it is present.
        /// </summary>
        private static RADFile ConvertToRADFile(StreamedAppLaunchInfo launchInfo)
        {
            RADFile radFile = new RADFile();

            radFile.setValue(RADFile.VALNAME_BROWSER_NAME, launchInfo.InternalName);
            radFile.setValue(RADFile.VALNAME_FRIENDLY_NAME, launchInfo.FriendlyName);

            radFile.setValue(RADFile.VALNAME_COMMAND_LINE, launchInfo.CommandLine);

            radFile.setValue(RADFile.VALNAME_EXTRA_CMD_LINE, launchInfo.ExtraCmdLine);
            radFile.setValue(RADFile.VALNAME_RUN_SAFER_LEVEL, launchInfo.RunSaferLevel);
            radFile.setValue(RADFile.VALNAME_FARM_ID, launchInfo.PublisherName);
            radFile.setValue(RADFile.VALNAME_ROUTING, launchInfo.Routing);
            radFile.setValue(RADFile.VALNAME_INITIAL_APP, launchInfo.InitialApp);
            radFile.setValue(RADFile.VALNAME_LAUNCH_TICKET, launchInfo.LaunchTicket);
            radFile.setValue(RADFile.VALNAME_PACKAGE_LOCATION, launchInfo.PackageLocation);
            radFile.setValue(RADFile.VALNAME_USER_NAME, launchInfo.UserName);
            radFile.setValue(RADFile.VALNAME_DOMAIN, launchInfo.Domain);
            radFile.setValue(RADFile.VALNAME_DOMAIN_TYPE, launchInfo.DomainType);

            if (launchInfo.LicenseType != null)
            {
                radFile.setValue(RADFile.VALNAME_LICENSE_TYPE, launchInfo.LicenseType.ToString());
            }

            return radFile;
        }

        /// <summary>
        /// Copies the launch settings into the request's access preferences. Only passthrough and
        /// smart card authentication are always set. Every other preference changes only when the
        /// setting is supplied and maps to a known value, so unsupplied or unknown settings keep
        /// the existing value.
        /// </summary>
        private static void UpdateAccessPrefs(AccessPrefs accessPrefs, LaunchSettings args,
            Resource resource, IRequestWrapper request)
        {
            // SSPI authentication is cleared either way, and passthrough follows the request.
            if (request.IsPassthrough)
            {
                accessPrefs.PassthroughAuth = true;
                accessPrefs.SSPIAuth = false;
            }
            else
            {
                accessPrefs.PassthroughAuth = false;
                accessPrefs.SSPIAuth = false;
            }

            accessPrefs.SmartCardAuth = request.IsSmartcard;

            // Display size. Note that we always want to NOT set the property if...
            // ...a) the param was not supplied or...
            // ...b) the 'got' values is not recognised
            var dimensions = ConvertToAppDisplaySize(args.DisplaySize);
            if (dimensions != null)
            {
                accessPrefs.AppDisplaySize = dimensions;
            }

            // Force published desktop fullscreen if/when seamless is used, so that Workspace Control
            // can re-connect to a desktop launched via browser before the MPS 2.5 upgrade.
            if (resource.GetResourceTypes().Contains("Obrotro.MPS.Desktop") && dimensions == AppDisplaySize.fromSeamless())
            {
                accessPrefs.AppDisplaySize = AppDisplaySize.fromFullScreen();
            }

            // Audio quality.
            var audioQualityType = ConvertToAudioQuality(args.AudioQuality);
            if (audioQualityType != null)
            {
                accessPrefs.AudioQuality = audioQualityType;
            }

            // Key pass-through.
            var keyPassthrough = ConvertToKeyPassthrough(args.KeyPassthrough);
            if (keyPassthrough != null)
            {
                accessPrefs.KeyPassthroughOption = keyPassthrough;
            }

            if (args.ClearTypeRemoting != null)
            {
                // True keeps the client's default font smoothing and false turns smoothing off;
                // null leaves the preference alone.
                accessPrefs.AllowClearTypeRemoting = (bool)args.ClearTypeRemoting ? ClearTypeRemoting.FONT_SMOOTHING_CLIENT_DEFAULT : ClearTypeRemoting.FONT_SMOOTHING_NONE;
            }

            // Color depth.
            ColorDepth colorDepthType = ConvertToColorDepth(args.ColorDepth);
            if (colorDepthType != null)
            {
                accessPrefs.ColorDepth = colorDepthType;
            }

            // Other simple bool flags.
            if (args.ComPortMapping != null)
            {
                // Each nullable flag is copied only when present; these feed the COM port, virtual
                // COM, printer and folder redirection values that the launch info later reports.
                accessPrefs.COMPortEnabled = args.ComPortMapping.Value;
            }

            if (args.VirtualComPort != null)
            {
                accessPrefs.VirtualCOMPortEnabled = args.VirtualComPort.Value;
            }

            if (args.ClientPrinter != null)
            {
                accessPrefs.PrinterEnabled = args.ClientPrinter.Value;
            }

            if (args.SpecialFolderRedirection != null)
            {
                accessPrefs.SpecialFolderRedirectionEnabled = args.SpecialFolderRedirection.Value;
            }
        }

        /// <summary>
        /// Maps the request's colour depth to the launch type. Null gives null; an unknown value is
        /// traced and also gives null, so UpdateAccessPrefs leaves the preference unchanged.
        /// </summary>
        private static ColorDepth ConvertToColorDepth(ResourcesCommon.Models.Launch.ColorDepth? colorDepth)
        {
            if (!colorDepth.HasValue)
            {
                return null;
            }

            switch (colorDepth.Value)
            {
                case ResourcesCommon.Models.Launch.ColorDepth.Colors2:
                    return ColorDepth.COLOR_16;
                case ResourcesCommon.Models.Launch.ColorDepth.Colors256:
                    return ColorDepth.COLOR_256;
                case ResourcesCommon.Models.Launch.ColorDepth.ColorsHigh:
                    return ColorDepth.COLOR_HIGH;
                case ResourcesCommon.Models.Launch.ColorDepth.ColorsTrue:
                    return ColorDepth.COLOR_TRUE;
                default:
                    Tracer.WriteWarning("Unexpected ColorDepth value: {0}", colorDepth);
                    return null;
            }
        }

        /// <summary>
        /// Maps the request's key passthrough choice; null or an unknown value gives null and
        /// leaves the preference unchanged.
        /// </summary>
        private static KeyPassthroughOption ConvertToKeyPassthrough(ResourcesCommon.Models.Launch.KeyPassthrough? keyPassthrough)
        {
            if (!keyPassthrough.HasValue)
            {
                return null;
            }

            switch (keyPassthrough.Value)
            {
                case ResourcesCommon.Models.Launch.KeyPassthrough.FullScreen:
                    return KeyPassthroughOption.FULL_SCREEN_ONLY;
                case ResourcesCommon.Models.Launch.KeyPassthrough.Local:
                    return KeyPassthroughOption.LOCAL;
                case ResourcesCommon.Models.Launch.KeyPassthrough.Remote:
                    return KeyPassthroughOption.REMOTE;
                default:
                    Tracer.WriteWarning("Unexpected KeyPassthroughOption value: {0}", keyPassthrough);
                    return null;
            }
        }

        /// <summary>
        /// Maps the request's audio quality; an explicit Off gives AudioQuality.OFF, which
        /// ConvertToICAFile writes as audio disabled, while null gives no change.
        /// </summary>
        private static AudioQuality ConvertToAudioQuality(ResourcesCommon.Models.Launch.AudioQuality? audioQuality)
        {
            if (!audioQuality.HasValue)
            {
                return null;
            }

            switch (audioQuality.Value)
            {
                case ResourcesCommon.Models.Launch.AudioQuality.High:
                    return AudioQuality.HIGH;
                case ResourcesCommon.Models.Launch.AudioQuality.Medium:
                    return AudioQuality.MEDIUM;
                case ResourcesCommon.Models.Launch.AudioQuality.Low:
                    return AudioQuality.LOW;
                case ResourcesCommon.Models.Launch.AudioQuality.Off:
                    return AudioQuality.OFF;
                default:
                    Tracer.WriteWarning("Unexpected AudioQuality value: {0}", audioQuality);
                    return null;
            }
        }

        /// <summary>
        /// Maps the request's display size to an AppDisplaySize. Null, a pixel size that is not
        /// positive, or an unknown type gives null and leaves the preference alone. For example
        /// 1024x0 gives null.
        /// </summary>
        private static AppDisplaySize ConvertToAppDisplaySize(DisplaySize displaySize)
        {
            if (displaySize == null)
            {
                return null;
            }

            switch (displaySize.DisplaySizeType)
            {
                case DisplaySizeType.Pixel:
                    if (!IsValidScreenSize(displaySize.Dimensions))
                    {
                        return null;
                    }
                    return AppDisplaySize.fromPixels(displaySize.Dimensions.X, displaySize.Dimensions.Y);
                case DisplaySizeType.Percentage:
                    // The percentage is passed through unchecked.
                    return AppDisplaySize.fromPercentage(displaySize.Percentage);
                case DisplaySizeType.FullScreen:
                    return AppDisplaySize.fromFullScreen();
                case DisplaySizeType.Seamless:
                    return AppDisplaySize.fromSeamless();
                default:
                    Tracer.WriteWarning("Unexpected display size type: {0}", displaySize.DisplaySizeType);
                    return null;
            }
        }

        private static bool IsValidScreenSize(Rectangle dimensions)
        {
            // Both dimensions must be above zero; a null rectangle is invalid.
            return dimensions != null && dimensions.X > 0 && dimensions.Y > 0;
        }

        /// <summary>
        ///   Creates an 'Ok' result, based on an ICA launch session.
        /// </summary>
        /// <param name="icaFile">The ICA parameter file that embodies the launch behaviour</param>
        /// <returns>The launch result.</returns>
        public static LaunchResult SuccessfulLaunchIcaResult(ICAFile icaFile, TicketCache ticketOperationCache)
        {
            if (icaFile == null)
            {
                throw new ArgumentNullException("icaFile");
            }

            var signer = ServiceLocation.GetInstanceOrDefault<IIcaFileSigner>();
            string signedIcaFile = signer == null ? icaFile.ToString() : signer.Sign(icaFile.ToString());

            var result = new IcaLaunchSuccessful
            {
                IcaFile = signedIcaFile
            };

            if (ticketOperationCache != null)
            {
                result.LogonTickets = TicketCacheUtilities.ConvertToTicketsList(ticketOperationCache.getTickets());
            }

            return result;
        }

        /// <summary>
        /// Serializes the RAD file together with the optional ICA file through
        /// RADFile.ToString(icaFile). A null RAD file throws; a null ICA file is passed on.
        /// </summary>
        public static LaunchResult SuccessfulLaunchRadeResult(RADFile radFile, ICAFile icaFile)
        {
            if (radFile == null)
            {
                throw new ArgumentNullException("radFile");
            }

            return new RadeLaunchSuccessful
            {
                RadFile = radFile.ToString(icaFile)
            };
        }

        /// <summary>
        ///  Creates a delayed launch result.
        /// </summary>
        /// <param name="retryException">The retry exception that gets broken into a retry result.</param>
        /// <param name="aggregatedRetry">Whether this was an aggregated resource retry of a failed resource or not.</param>
        /// <returns>A delayed launch result</returns>
        public static LaunchResult DelayedLaunchResult(RetryRequiredException retryException, bool aggregatedRetry = false)
        {
            if (retryException == null)
            {
                throw new ArgumentNullException("retryException");
            }

            return new LaunchDelayed
            {
                RetryHint = retryException.RetryDelayHint,
                RetryKey = retryException.RetryKey,
                RetryReason = retryException.RetryReason,
                RemedyHints = GetRemedyHints(retryException),
                AggregatedResourceRetry = aggregatedRetry
            };
        }

        /// <summary>
        ///   Creates a launch failed result with a message key. This is intended to be legacy only;
        ///   new design will identify the error and/or look up the localization key at the point
        ///   of the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>A launch failed result</returns>
        public static LaunchResult FailedLaunchResult(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // The message key comes from ErrorCodes and remedy hints from the exception's
            // suggested resolutions; IsTerminalMultiSiteLaunchResult later checks this key.
            return new LaunchFailed
                       {
                           MessageKey = ErrorCodes.GetLaunchErrorKey(exception),
                           RemedyHints = GetRemedyHints(exception)
                       };
        }

        /// <summary>
        /// No suggested resolutions gives null rather than an empty list; otherwise each resolution
        /// becomes its string form.
        /// </summary>
        private static List<string> GetRemedyHints(Exception exception)
        {
            var resolutions = exception.GetSuggestedResolutions();
            if (resolutions == null)
            {
                return null;
            }

            return resolutions.Select(r => r.ToString()).ToList();
        }

        /// <summary>
        /// Builds a failure from a known key with no remedy hints; IcaLaunch and RadeLaunch use it
        /// when a resource has no launch behaviour.
        /// </summary>
        public static LaunchResult FailedLaunchResult(String errorKey)
        {
            if (errorKey == null)
            {
                throw new ArgumentNullException("errorKey");
            }

            return new LaunchFailed
            {
                MessageKey = errorKey
            };
        }

        /// <summary>
        /// Outcome of IcaLaunchBestResult. Only LaunchResult means bestResult was set.
        /// </summary>
        public enum LaunchBestResultStatus
        {
            LaunchResult,
            NotLaunchable,
            NotFound,
            NotEnabled,

            // The names the store's sessions controller uses for the same outcomes.
            Success = LaunchResult,
            /// <summary>
            /// The aliases share the values of the names above, so either name compares equal.
            /// </summary>
            SubscriptionStatusInvalid = NotLaunchable,
            ResourceNotFound = NotFound,
            ResourceDisabled = NotEnabled,
        };
        /// <summary>
        /// Failure keys that are treated as non-terminal, so IcaLaunchBestResult moves on to the
        /// next matching resource. Matching is exact and case-sensitive, since the set uses the
        /// default string comparer.
        /// </summary>
        private static readonly HashSet<String> nonTerminalLaunchErrorKeys = new HashSet<String>
        {
            "CouldNotConnectToWorkstation",
            "WorkstationInMaintenance",
            "UnavailableDesktop",
        };
    }
}
