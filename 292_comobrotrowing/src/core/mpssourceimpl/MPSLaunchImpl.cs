/*
 * Turns a launch request for one resource into launch information, choosing a streamed or a
 * remoted path from the access method of the requested client type. Both paths copy resource
 * attributes and global config into a result, then ask the farm facade of the owning source for an
 * address. They then use the ticket tag in that reply to get a launch reference, and on the
 * remoted path possibly an auth ticket as well. The source and the resource are fixed at
 * construction and shared by every call, and the access token is looked up from the context under
 * the source's Name at each step. Farm transaction failures are mapped to specific exceptions in
 * the private helpers.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using InternalAPI.MPSSourceApi;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Logging;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.ServiceLocator;
using Private.Logging;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// MPS specific launch processing
    /// </summary>
    public class MPSLaunchImpl : MPSLaunch, Behavior
    {
        #region Constants

        /// <summary>
        /// Named launch kinds: GetLaunchRef sends the Name to the farm facade as the launch
        /// reference type, and the private constructor limits instances to the two static ones.
        /// </summary>
        private class LaunchType
        {
            public static readonly LaunchType IcaLaunchType = new LaunchType("ICA");
            public static readonly LaunchType RadeLaunchType = new LaunchType("RADE");

            private LaunchType(String name)
            {
                this.Name = name;
            }

            public String Name
            {
                get;
                private set;
            }
        }

        public static readonly char DomainFieldTicketId = '\\';
        /// <summary>
        /// Ticket type passed to GetTicket on the remoted ticketing path.
        /// </summary>
        private const String TicketTypeCtxLogon = "CtxLogon";

        /// <summary>
        /// Maps transaction error ids to desktop-unavailable kinds for ConvertToDesktopException;
        /// the default string comparer is case-sensitive, so an id differing only in case is not
        /// matched.
        /// </summary>
        private static readonly Dictionary<String, DesktopUnavailableErrorType> ERROR_TYPE_MAP = new Dictionary<String, DesktopUnavailableErrorType>
        {
            { "NoAvailableWorkstation", DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION },
            { "ConnectionRefused", DesktopUnavailableErrorType.CONNECTION_REFUSED },
            { "WorkstationInMaintenance", DesktopUnavailableErrorType.WORKSTATION_IN_MAINTENANCE }
        };

        #endregion

        #region Private variables

        /// <summary>
        /// Owning source: supplies the global and farm config, its Name as the key for access
        /// tokens, and the farm facade that runs every address, launch reference and ticket
        /// transaction.
        /// </summary>
        private readonly MPSSourceImpl mpsSource;
        /// <summary>
        /// Resource being launched; both launch paths read its attributes on each call.
        /// </summary>
        private readonly Resource resource;

        #endregion

        /// <summary>
        /// Create a new MPSLaunch instance
        /// </summary>
        ///
        /// <param name="mpsSource">MPS Source</param>
        /// <param name="resource">the Resource being launched</param>
        public MPSLaunchImpl(MPSSourceImpl mpsSource, Resource resource)
        {
            this.mpsSource = mpsSource;
            this.resource = resource;
        }

        /// <summary>
        /// Launch a resource and create a virtual desktop.
        /// Process a launch request supplied with extra parameters.
        /// </summary>
        /// <param name="parameters">a map of server-specific launch parameters</param>
        /// <param name="env">The user environment</param>
        /// <param name="appLaunchParams">Launch parameters</param>
        /// <returns>Launch information for the application created</returns>
        public CommonAppLaunchInfo Launch(Dictionary<Object, Object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
            CommonAppLaunchInfo appLaunchInfo;

            // The requested client type must be one the resource allows, otherwise the launch is
            // refused before any farm call.
            ClientType[] accessClientTypes = resource.GetAccessClientTypes();

            if (!accessClientTypes.Contains(appLaunchParams.LaunchClientType))
            {
                throw new UnsupportedResourceOperationException("Cannot launch resource using ClientType " + appLaunchParams.LaunchClientType, resource.GetId(), null);
            }

            // STREAMING goes to LaunchStreamed and REMOTE to LaunchRemoted; any other access
            // method is rejected as an argument error.
            AppAccessMethod accessMethod = appLaunchParams.LaunchClientType.AppAccessMethod;
            if (accessMethod == AppAccessMethod.STREAMING)
            {
                appLaunchInfo = LaunchStreamed(env, appLaunchParams);
            }
            else if (accessMethod == AppAccessMethod.REMOTE)
            {
                appLaunchInfo = LaunchRemoted(parameters, env, appLaunchParams);
            }
            else
            {
                throw new ArgumentException("Unsupported AppAccessMethod: " + accessMethod);
            }
            return appLaunchInfo;
        }

        //*************************************
        //******* STREAMING
        //*************************************
        private StreamedAppLaunchInfo LaunchStreamed(Context env, AppLaunchParams appLaunchParams)
        {
            // The streamed result is first filled from resource attributes and the global
            // desktop-viewer setting, before any network call.
            StreamedAppLaunchInfo result = new StreamedAppLaunchInfo();
            result.Id = resource.GetId();
            result.InternalName = resource.GetIdAtSource();
            result.FriendlyName = resource.GetDisplayName();
            result.ExtraCmdLine = resource.GetRadeExtraCmdLine();
            result.RunSaferLevel = resource.GetRadeRunSaferLevel();
            result.PublisherName = resource.GetPublisherName();
            result.InitialApp = resource.GetRadeInitialApp();
            result.ShowDesktopViewer = mpsSource.GlobalConfig.ShowDesktopViewer;
            result.HasClientHostedApps = resource.GetHasClientHostedApps();
            result.UseConnectionBar = resource.GetUseConnectionBar();
            result.UseRTWIMode = resource.GetUseRTWIMode();

            StreamingLicenseType licenseType = resource.GetRadeLicenseType();

            // Fall back to an online license type if the client does not support
            // offline streaming launches
            if (!appLaunchParams.SupportOfflineStreamingLaunch)
            {
                // Example: with offline launches unsupported, OFFLINE becomes ONLINE and
                // OFFLINE_STREAMING becomes ONLINE_STREAMING; any other license type passes
                // through unchanged.
                if (licenseType == StreamingLicenseType.OFFLINE)
                {
                    licenseType = StreamingLicenseType.ONLINE;
                }
                else if (licenseType == StreamingLicenseType.OFFLINE_STREAMING)
                {
                    licenseType = StreamingLicenseType.ONLINE_STREAMING;
                }
            }

            result.LicenseType = licenseType;

            // Get an access token
            AccessToken accessToken = env.getAccessToken(mpsSource.Name);

            // The token is stored on the launch override, which GetAddress hands on to the facade.
            appLaunchParams.LaunchOverride.AccessToken = accessToken;

            // Request an address
            AddressInfoSSKAndMPSService addressInfoAndMPSService = GetAddress(env,
                             resource.GetIdAtSource(),
                                                 env.ClientDeviceInfo.DeviceId,
                                                 env.ClientDeviceInfo.ClientName,
                                                 false,
               MPSAddressingType.URI,
              resource.GetDisplayName(),
                                                 null,
                                                 null,
                                                 null,
              FilterCookies(resource.GetClientCookies()),
             appLaunchParams.LaunchClientType,
             appLaunchParams.LaunchRetryKey,
             appLaunchParams.LaunchOverride);

            // The reply bundles the address and the MPS service that answered; its session sharing
            // key is used only on the remoted path.
            AddressInfo addressInfo = addressInfoAndMPSService.AddressInfo;
            MPSService mpsService = addressInfoAndMPSService.MPSService;

            // The package location is the host part of the returned server address.
            result.PackageLocation = addressInfo.ServerAddress.Host;

            // Example: source name "FarmA" and ticket tag "T1" give the routing string
            // "WIFarm:FarmA,T1".
            result.Routing = "WIFarm:" + resource.GetNameOfSource() + "," + addressInfo.TicketTag;

            // Launch reference for RADE
            String radeTicket = addressInfo.TicketTag;
            // Streaming needs a ticket tag: a null or empty tag is logged and reported as a
            // SourceIOException.
            if (string.IsNullOrEmpty(radeTicket))
            {
                Private.Logging.WingPrivateLogger.LogTicketingNotSupported(mpsSource.FarmConfig.Name); 
                throw new SourceIOException("Ticketing not supported", null);
            }

            // The streamed reference uses the RADE ticket lifetime, always sends the user's
            // identity and passes no session sharing key.
            TimeSpan timeToLive = mpsSource.FarmConfig.RadeTicketTimeToLive;
            String launchReference = GetLaunchRef(env, LaunchType.RadeLaunchType, radeTicket, timeToLive, true, mpsService, null);
            // A null reference from the facade is fatal on this path, whereas the remoted path
            // tolerates it unless config requires one.
            if (launchReference == null)
            {
                Private.Logging.WingPrivateLogger.LogLaunchReferencesNotSupported(mpsSource.FarmConfig.Name);
                throw new SourceIOException("RADE launch references not supported", null);
            }
            result.LaunchTicket = launchReference;

            // Set credential information for RADE
            AccountIdentity accountIdentity = AccessTokenConverter.getRadeAccountIdentity(env.getAccessToken(mpsSource.Name));

            // User name, domain and domain type are set only when the converter yields an
            // identity; otherwise they stay unset on the result.
            if (accountIdentity != null)
            {
                result.UserName = accountIdentity.getAccount();
                result.Domain = accountIdentity.getAuthority();
                result.DomainType = accountIdentity.getAuthorityType();
            }

            return result;
        }

        //*************************************
        //******* REMOTING
        //*************************************
        private AppLaunchInfo LaunchRemoted(Dictionary<Object, Object> parameters, Context ctxt, AppLaunchParams appLaunchParams)
        {
            // The override from the launch params is filled in place, passed to GetAddress and
            // then converted to the returned info.
            LaunchOverride launchInfo = appLaunchParams.LaunchOverride;

            // Finish populating the LaunchInfo object with the resource profile attributes and environment info
            if (mpsSource.GlobalConfig.OverrideIcaClientname)
            {
                // The device's client name is included only when the global override flag is set;
                // otherwise IncludeClientName is cleared.
                launchInfo.ClientName = ctxt.ClientDeviceInfo.ClientName;
                launchInfo.IncludeClientName = true;
            }
            else
            {
                launchInfo.IncludeClientName = false;
            }

            // Include the access token with the request
            AccessToken accessToken = ctxt.getAccessToken(mpsSource.Name);

            launchInfo.AccessToken = accessToken;

            launchInfo.OverlayCredentialsWithTicket = mpsSource.GlobalConfig.OverlayAutologonCredsWithTicket;

            AudioQuality audioQuality = resource.GetAudioQuality();

            // Optional attributes such as this one are copied only when the resource defines them,
            // so a null leaves whatever value the override already held.
            if (audioQuality != null)
            {
                launchInfo.AudioQuality = audioQuality;
            }

            ColorDepth colorDepth = resource.GetColorDepth();

            if (colorDepth != null)
            {
                launchInfo.ColorDepth = colorDepth;
            }

            AppDisplaySize displaySize = resource.GetDisplaySize();

            if (displaySize != null)
            {
                // One display size fills both the published and the current size.
                launchInfo.PublishedDisplaySize = displaySize;
                launchInfo.DisplaySize = displaySize;
            }

            EncryptionLevel encryptionLevel = resource.GetEncryptionLevel();

            if (encryptionLevel != null)
            {
                launchInfo.EncryptionLevel = encryptionLevel;
            }

            // Identity fields come from the resource on every remoted launch.
            launchInfo.Id = resource.GetId();
            launchInfo.InternalName = resource.GetIdAtSource();
            launchInfo.FriendlyName = resource.GetDisplayName();
            launchInfo.PublisherName = resource.GetPublisherName();
            launchInfo.NameOfSource = resource.GetNameOfSource();

            bool sslEnabled = resource.GetSslEnabled();
            launchInfo.SSLEnabled = sslEnabled;
            // The SSL flag comes from the resource, but the connection mode comes from global
            // config.
            launchInfo.SSLConnectionMode = mpsSource.GlobalConfig.RequestClientSSLMode;

            launchInfo.ShowDesktopViewer = mpsSource.GlobalConfig.ShowDesktopViewer;

            launchInfo.HasClientHostedApps = resource.GetHasClientHostedApps();

            launchInfo.UseRTWIMode = resource.GetUseRTWIMode();

            launchInfo.UseConnectionBar = resource.GetUseConnectionBar();

            bool isDesktop = resource.GetAppIsDesktop();
            launchInfo.IsDesktop = isDesktop;
            // Restart permission for a desktop follows whether the resource allows powering off.
            launchInfo.IsDesktopRestartAllowed = resource.GetDesktopCanPowerOff();

            // Disabled resources are rejected after the override is filled but before any farm
            // call is made.
            if (!resource.GetEnabled())
            {
                Private.Logging.WingPrivateLogger.LogDisabledAppLaunchAttempt(resource.GetIdAtSource());
                throw new SourceIOException("User tried to launch a disabled application and was not caught.", null);
            }

            // Per-call parameters may override alternate addressing and the addressing type; both
            // stay null when the map is null.
            bool? useAlternateAddrParam = null;
            MPSAddressingType addressingType = null;

            if (parameters != null)
            {
                // A missing entry or one that is not a bool gives null through 'as', which the
                // GetAddress call below treats as false.
                useAlternateAddrParam = parameters.GetOrDefault(MPSLaunchConst.USE_ALTERNATE) as bool?;
                addressingType = parameters.GetOrDefault(MPSLaunchConst.ADDRESS_TYPE) as MPSAddressingType;
            }

            // If the addressing type isn't specified as a parameter use the configured value
            if (addressingType == null)
            {
                // Without a usable parameter the configured addressing type applies.
                addressingType = mpsSource.GlobalConfig.MPSAddressResolutionType; // default from config
            }

            // This request will obtain the internal network address for this application
            DateTime addrRequestStart = SystemTime.Now;

            // Unlike streaming, this call passes the resource's host id, host id type and session
            // id, along with the override filled above.
            AddressInfoSSKAndMPSService addressInfoAndMPSService = GetAddress(ctxt,
                                resource.GetIdAtSource(),
                                                ctxt.ClientDeviceInfo.DeviceId,
                                                ctxt.ClientDeviceInfo.ClientName,
                                              useAlternateAddrParam.HasValue && useAlternateAddrParam.Value,
                                                              addressingType,
                                                              resource.GetDisplayName(),
                                                              resource.GetHostId(),
                                                              resource.GetHostIdType(),
                                                              resource.GetSessionId(),
                                                              FilterCookies(resource.GetClientCookies()),
                                                              appLaunchParams.LaunchClientType,
                                                              appLaunchParams.LaunchRetryKey,
                                                              launchInfo);

            // Converted after the address call, so the result reflects the override's state at
            // that point.
            AppLaunchInfo launchedApp = launchInfo.convertToAppLaunchInfo();

            string sessionSharingKey = addressInfoAndMPSService.SessionSharingKey;
            // The session sharing key is copied only when present; it is also passed to
            // GetLaunchRef below.
            if (sessionSharingKey != null)
            {
                launchedApp.SessionSharingKey = sessionSharingKey;
            }

            AddressInfo addressInfo = addressInfoAndMPSService.AddressInfo;
            MPSService mpsService = addressInfoAndMPSService.MPSService;

            // Address time in whole milliseconds, measured from before GetAddress; the cast
            // truncates, e.g. 12.8 ms becomes 12.
            launchedApp.NameResolutionDuration = (long)SystemTime.Now.Subtract(addrRequestStart).TotalMilliseconds;

            launchedApp.ServerAddress = addressInfo.ServerAddress;

            launchedApp.SSLAddress = addressInfo.SSLRelayAddress;
            // CGP counts as enabled exactly when the reply carries a CGP address.
            launchedApp.CGPEnabled = addressInfo.CGPAddress != null;
            launchedApp.CGPAddress = addressInfo.CGPAddress;
            launchedApp.InternalServerAddress = addressInfo.ServerAddress.Address;
            launchedApp.MPSConnectionUsed = addressInfo.Connection.Address;
            launchedApp.WebSocketPort = addressInfo.WebSocketPort;

            // determine if session ticketing is to be used to access the guaranteed {single-use} launch reference
            // build the launch reference that will be used to access the new Desktop provided by the Presentation Server
            String launchRef = null;

            // These flags decide both whether a launch reference is fetched and which token the
            // result carries.
            bool requireLaunchReference = mpsSource.GlobalConfig.RequireLaunchReference;
            bool overrideIcaClientname = mpsSource.GlobalConfig.OverrideIcaClientname;
            String ticketTag = addressInfo.TicketTag;
            bool gotTicketTag = !string.IsNullOrEmpty(ticketTag);
            bool farmTicketing = mpsSource.FarmConfig.UseTicketing;
            bool canUseTicketing = CheckCanUseTicketing(accessToken);
            bool tryGetLaunchRef = farmTicketing && gotTicketTag && canUseTicketing;
            // A reference is wanted when config requires it, when the client name is not
            // overridden, or for a desktop that cannot use ticketing. Example: require false,
            // override true, desktop true, farm ticketing off gives tryGetLaunchRef false, so
            // requireLaunchRef is true.
            bool requireLaunchRef = requireLaunchReference || (!overrideIcaClientname) || (isDesktop && !tryGetLaunchRef);

            // Retrieve launch reference
            if (requireLaunchRef)
            {
                // Without a ticket tag no reference is requested even when one is wanted; only the
                // configured requirement below turns that into an error.
                if (gotTicketTag)
                {
                    TimeSpan ticketTimeToLive = mpsSource.FarmConfig.TicketTimeToLive;
                    // Guest tokens are withheld from the reference request.
                    bool sendIdentity = !(ctxt.getAccessToken(mpsSource.Name) is GuestToken);
                    launchRef = GetLaunchRef(ctxt, LaunchType.IcaLaunchType, ticketTag, ticketTimeToLive, sendIdentity, mpsService, sessionSharingKey);

                    // A null reference is not an error here; LaunchReference simply stays unset.
                    if (launchRef != null)
                    {
                        launchedApp.LaunchReference = launchRef;
                    }
                }
            }

            // If we require a launch reference but didn't get one, fail now.
            if (requireLaunchReference && launchedApp.LaunchReference == null)
            {
                // Only the configured flag makes a missing reference fatal; a reference wanted for
                // the client-name or desktop reasons may be absent without error.
                Private.Logging.WingPrivateLogger.LogLaunchReferencesNotSupported(mpsSource.FarmConfig.Name); 
                throw new SourceIOException("Unable to obtain launch reference", null);
            }

            if (farmTicketing)
            {
                // With farm ticketing on, a missing tag is fatal even if no reference was wanted.
                if (!gotTicketTag)
                {
                    Private.Logging.WingPrivateLogger.LogLaunchReferencesNotSupported(mpsSource.FarmConfig.Name); 
                    throw new SourceIOException("Ticketing not supported", null);
                }

                // A token that cannot use ticketing is returned unchanged, even on a ticketing
                // farm.
                if (canUseTicketing)
                {
                    // use ticketing
                    DateTime ticketRequestStart = SystemTime.Now;

                    TimeSpan timeToLive = mpsSource.FarmConfig.TicketTimeToLive;
                    // For a RADE primary client the RADE lifetime is added; e.g. 200 s plus 100 s
                    // gives a 300 s ticket.
                    if (appLaunchParams.PrimaryClientType == ClientType.RADE)
                    {
                        // include RADE session lifetime
                        timeToLive += mpsSource.FarmConfig.RadeTicketTimeToLive;
                    }

                    // The launch reference, which may be null, goes with the ticket request.
                    MPSAuthTicket authTicket = GetTicket(ctxt, TicketTypeCtxLogon, addressInfo.TicketTag, timeToLive, launchRef, mpsService);
                    // Kept for the session under the tag and farm name for timeToLive; either
                    // cache may be missing, in which case that store is skipped.
                    TicketCache ticketCache = TicketCacheUtilities.GetTicketCacheForSession(ctxt.UserEnvironment, mpsSource.FarmConfig.Name, accessToken);
                    if (ticketCache != null)
                    {
                        // for session lifetime of ticket...
                        ticketCache.storeTicket(ticketTag, authTicket.TicketValue, mpsSource.FarmConfig.Name, timeToLive);
                    }

                    // The operation cache stores the same ticket without a lifetime argument.
                    TicketCache ticketCacheForOperation = TicketCacheUtilities.GetTicketCacheForOperation(ctxt);
                    if (ticketCacheForOperation != null)
                    {
                        // for life of current client operation
                        ticketCacheForOperation.storeTicket(ticketTag, authTicket.TicketValue, mpsSource.FarmConfig.Name);
                    }

                    launchedApp.TicketRequestDuration = (long)SystemTime.Now.Subtract(ticketRequestStart).TotalMilliseconds;
                    // The result carries the new auth ticket in place of the user's access token.
                    launchedApp.AccessToken = authTicket;
                }
                else
                {
                    launchedApp.AccessToken = accessToken;
                }
            }
            else
            {
                launchedApp.AccessToken = accessToken;
            }

            // Every remoted result is marked protected, whichever token branch ran.
            launchedApp.IsProtected = true;

            return launchedApp;
        }

        private static bool CheckCanUseTicketing(AccessToken accessToken)
        {
            // True only for a token implementing SupportsTicketing with UsesTicketing set; a null
            // token fails the 'is' test and gives false.
            return (accessToken is SupportsTicketing) && ((SupportsTicketing)accessToken).UsesTicketing;
        }

        private static NameValuePair[] FilterCookies(IEnumerable<ClientCookie> cookies)
        {
            // A null sequence gives null, while a sequence with no matches gives an empty array.
            if (cookies == null)
            {
                return null;
            }
            // Keeps cookies whose Target equals "next" ignoring case, as name/value pairs.
            return cookies.Where(t => Strings.EqualsIgnoreCase("next", t.Target)).Select(t => new NameValuePair(t.Name, t.Value)).ToArray();
        }

        private AddressInfoSSKAndMPSService GetAddress(Context ctxt,
                                    String appName,
                                    String deviceId,
                                    String clientName,
                                                bool alternate,
                                                MPSAddressingType requestedAddressType,
                                                String friendlyName,
                                                String hostId,
                                                String hostIdType,
                                                String sessionId,
                                    NameValuePair[] cookies,
                                    ClientType clientType,
                                    String retryKey,
                                    LaunchOverride launchOverride)
        {
            // Every address transaction needs a token; its absence is reported before the facade
            // is called.
            AccessToken accessToken = ctxt.getAccessToken(mpsSource.Name);
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException(
                    String.Format("Access token required for address transaction"),
                    mpsSource.Name, mpsSource);
            }

            try
            {
                return mpsSource.FarmFacade.GetAddress(
                    ctxt,
                    appName,
                    deviceId,
                    clientName,
                    alternate,
                    requestedAddressType,
                    friendlyName,
                    hostId,
                    hostIdType,
                    sessionId,
                    cookies,
                    clientType,
                    retryKey,
                    launchOverride);
            }
            catch (TransactionStatusException tse)
            {
                // Known error ids are tried in order: unsupported client type, policy refusal,
                // session limit, then the desktop-unavailable ids in ERROR_TYPE_MAP.
                if (tse.ErrorId == "UnsupportedClientType")
                {
                    throw new UnsupportedResourceOperationException("UnsupportedClientType", appName, tse);
                }

                if (tse.ErrorId == "Disallowed")
                {
                    throw new PolicyException(PolicyException.LaunchDisallowed, appName, tse);
                }

                if (tse.ErrorId == "ActiveSessionLimitReached")
                {
                    throw new SessionLimitExceededException(tse);
                }

                DesktopUnavailableException desktopUnavailableException = ConvertToDesktopException(tse);
                if (desktopUnavailableException != null)
                {
                    throw desktopUnavailableException;
                }

                // Remaining errors go to the access-status converter; when it returns null, a
                // SourceIOException wraps the original.
                Exception launchException = AccessStatusConverter.convertToException(tse,
                                    "Access token exception in address transaction", accessToken, mpsSource.Name, mpsSource, mpsSource);
                throw launchException ?? new SourceIOException(tse);
            }
        }

        /// <summary>
        /// Obtain an ICA session launch reference that will work for a limited time on a new ICA connection. This allows
        /// the Web Interface Address Resolution Service (WIAROS) to connect to a remote Presentation Server Farm
        /// without sharing its own credentials.
        /// </summary>
        ///
        /// <param name="ctxt">the user environment</param>
        /// <param name="launchType">the launch ref type to obtain</param>
        /// <param name="ticketTag">the session ticket name</param>
        /// <param name="timeToLive">the ticket lifetime</param>
        /// <param name="sendIdentity">true if the users AccessToken should be sent with the request, false otherwise</param>
        ///
        /// <returns>the session launch referenceTicket</returns>
        private String GetLaunchRef(Context ctxt, LaunchType launchType, String ticketTag, TimeSpan timeToLive, bool sendIdentity, MPSService mpsService, string sessionSharingKey)
        {
            try
            {
                // The token is looked up and required only when sendIdentity is set; otherwise
                // null is sent in its place.
                AccessToken accessToken = null;
                if (sendIdentity)
                {
                    accessToken = ctxt.getAccessToken(mpsSource.Name);
                    if (accessToken == null)
                    {
                        throw new AccessTokenRequiredException(
                                String.Format("Access token required for launch reference transaction"),
                                mpsSource.Name, mpsSource);
                    }
                }

                string deviceId = ctxt.ClientDeviceInfo.DeviceId;
                // The facade receives the launch type's Name and the client device id along with
                // the tag and lifetime.
                return mpsSource.FarmFacade.GetLaunchRef(ctxt, launchType.Name, ticketTag, timeToLive, deviceId, accessToken, mpsService, sessionSharingKey);
            }
            catch (TransactionStatusException tse)
            {
                // Every transaction failure becomes a SourceIOException, with no error-id mapping
                // as in GetAddress.
                throw new SourceIOException(tse);
            }
        }

        /// <summary>
        /// GET-TICKET method for obtaining an auth ticket
        /// </summary>
        ///
        /// <param name="env">the user con text for this session</param>
        /// <param name="ticketType">the type of ticket transaction, always CtxLogon</param>
        /// <param name="ticketTag">Name, typically FARM\Server, of the session ticket to create</param>
        /// <param name="timeToLive">The time to live for the ticket session</param>
        /// <param name="launchReference">previously issued session launch ref</param>
        /// <param name="mpsService">the MPS service to target entries in the MPS connection config at</param>
        /// <returns>MPSAuthTicket non-null new mps ticket</returns>
        private MPSAuthTicket GetTicket(Context env, String ticketType, String ticketTag, TimeSpan timeToLive, String launchReference, MPSService mpsService)
        {
            // Unlike GetLaunchRef, a token is always required here.
            AccessToken token = env.getAccessToken(mpsSource.Name);

            if (token == null)
            {
                throw new AccessTokenRequiredException(
                    String.Format("Access token required for ticket transaction"),
                    mpsSource.Name, mpsSource);
            }

            try
            {
                return mpsSource.FarmFacade.GetTicket(env, token, ticketType, ticketTag, timeToLive, launchReference, mpsService);
            }
            catch (TransactionStatusException tse)
            {
                // Failures map the same way as the fallback in GetAddress: a converter exception
                // if it gives one, otherwise a SourceIOException.
                Exception exception = AccessStatusConverter.convertToException(tse,
                                    "Access token exception in ticket transaction", token, mpsSource.Name, mpsSource, mpsSource);
                throw exception ?? new SourceIOException(tse);
            }
        }

        private static DesktopUnavailableException ConvertToDesktopException(TransactionStatusException tse)
        {
            // When the lookup yields null, no exception is built and GetAddress falls through to
            // the access-status converter.
            DesktopUnavailableErrorType errorType = ERROR_TYPE_MAP.GetOrDefault(tse.ErrorId);
            if (errorType != null)
            {
                return new DesktopUnavailableException(errorType, tse);
            }

            return null;
        }

    }
}
