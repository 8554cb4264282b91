using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using PublicAPI.Utilities;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Performs the actual operations of
    /// turning the various classes under the mpsclient namespace
    /// into objects that can be used by the rest of the world.
    /// It's formerly implemented as part of MPSSource: objects across
    /// a few different layers now instantiate this class and use it.
    /// </summary>
    public class MPSSourceImpl : ISource, IMPSWorkflow
    {
        // Cache the application sessions for some period of time to prevent duplicate sessions from being
        // reconnected when onscreen refresh occurs shortly after a disconnect.
        private static readonly TimeSpan DefaultAppSessionCacheValidityPeriod = TimeSpan.FromSeconds(60);

        private class AppsCache : WeakSynchronizedValidityCache<AccessToken, object, List<App>> { }

        private MPSFarmFacade farmFacade;

        private readonly MPSFarmConfig farmConfig;
        private readonly GlobalConfiguration globalConfig;
        private readonly StaticEnvironmentAdaptor staticEnv;
        private readonly IValidityCache<string, int, App> detailsCache;
        private readonly ConcurrentDictionary<string, ImageData> iconsCache;
        private readonly TimedAppSessionCache timedAppSessionCache;
        private readonly CacheType appCacheType;
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Create an MPSSourceImpl with the given module source configuration and global configuration.
        /// </summary>
        public MPSSourceImpl(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env, CacheType appCacheType)
        {
            if (farmConfig == null)
                throw new ArgumentNullException("farmConfig");
            if (globalConfig == null)
                throw new ArgumentNullException("globalConfig");
            if (appCacheType == null)
                throw new ArgumentNullException("appCacheType");
            if (env == null)
                throw new ArgumentNullException("env");

            this.farmConfig = farmConfig;
            this.globalConfig = globalConfig;
            this.staticEnv = env;
            this.appCacheType = appCacheType;
            // The client types are copied from the global configuration once; later changes to
            // that configuration do not reach this list, which goes into the cache validity key.
            ClientTypeList = new List<ClientType>(globalConfig.ClientTypes);

            farmFacade = new MPSFarmFacade(farmConfig, globalConfig, env);

            detailsCache = new SynchronizedValidityCache<string, int, App>();
            // this is a cache that will contain our decoded icons.  
            //These are immutable and shared between users, so there is no need to 
            // restrict access per user
            iconsCache = new ConcurrentDictionary<string, ImageData>();

            // A configured value overrides the default of 60 seconds; zero or a negative value
            // leaves timedAppSessionCache null, which disables it, and every use checks for null.
            TimeSpan validityPeriod = GetAppSessionCacheValidityPeriod(env) ?? DefaultAppSessionCacheValidityPeriod;
            if (validityPeriod.TotalMilliseconds > 0)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("TimedAppSessionCache has a validity period of {0}", validityPeriod);
                timedAppSessionCache = new TimedAppSessionCache(validityPeriod);
            }
            else
            {
                WingTraceHelper.LaunchTracer.WriteInformation("TimedAppSessionCache disabled");
            }
        }

        /// <summary>
        /// Reads the period in milliseconds as a whole number. Returns null when the key is absent
        /// or not a valid Int64, so the caller falls back to the default; an unparsable value is
        /// only traced.
        /// </summary>
        private static TimeSpan? GetAppSessionCacheValidityPeriod(StaticEnvironmentAdaptor env)
        {
            const string configKey = "APP_SESSION_CACHE_VALIDITY_PERIOD";
            string configuredValue = env.getConfigurationValue(configKey);
            if (configuredValue != null)
            {
                long numberMilliseconds;
                if (Int64.TryParse(configuredValue, out numberMilliseconds))
                {
                    return TimeSpan.FromMilliseconds(numberMilliseconds);
                }
                else
                {
                    WingTraceHelper.LaunchTracer.WriteWarning("{0} has invalid value", configKey);
                }
            }
            return null;
        }

        /// <summary>
        /// Return the GlobalConfiguration object passed to the constructor.
        /// </summary>
        internal GlobalConfiguration GlobalConfig
        {
            get
            {
                alive();
                return globalConfig;
            }
        }

        /// <summary>
        /// Return the FarmConfig object passed to the constructor.
        /// </summary>
        internal MPSFarmConfig FarmConfig
        {
            get
            {
                alive();
                return farmConfig;
            }
        }

        /// <summary>
        /// Return the MPSFarmFacade object.
        /// </summary>
        internal MPSFarmFacade FarmFacade
        {
            get
            {
                alive();
                return farmFacade;
            }
        }

        /// <summary>
        /// Return the StaticAdaptor object.
        /// </summary>
        internal StaticEnvironmentAdaptor StaticAdaptor
        {
            get
            {
                alive();
                return staticEnv;
            }
        }

        /// <summary>
        /// Return a user-displayable name for the module source.
        /// </summary>
        public string Name
        {
            // This does not check alive(), so the name can still be read after disposal.
            get
            {
                return farmConfig.Name;
            }
        }


        /// <summary>
        /// Make the ISource dispose of itself (including any subsidiary components).
        /// After the dispose, it is an error to request resources or call
        /// other methods on the object. Some or all of those error may or
        /// may not be signalled by throwing an exception. No exceptions
        /// is thrown for multiple calls to Dispose.
        /// </summary>
        public void Dispose()
        {
            // Setting farmFacade to null marks the object dead for alive(), and it makes repeated
            // calls do nothing.
            if (farmFacade != null)
            {
                farmFacade.Dispose();
                farmFacade = null;
            }
        }

        internal List<ClientType> ClientTypeList { get; private set; }

    #region AccessTokenValidator partial implementation

        /// <summary>
        /// Check the given access token and report back if it is valid or expired. Access tokens may
        /// be compared against each other and cached.
        /// </summary>
        /// <param name="accessToken">The token to check, it must not be null.</param>
        /// <returns>Whether the token is valid, or expired, and with what duration.</returns>
        public AccessTokenValidity checkAccessTokenWithExpiry(AccessToken accessToken)
        {
            alive();
            return farmFacade.CheckAccessTokenWithExpiry(accessToken);
        }
    #endregion

    #region AccountFormatConverter partial implementation

        /// <summary>
        /// Return an account information object converted into the full format.
        /// The keys in the supplied objects are converted into values in the output
        /// and values in the input are ignored.
        /// Keys that do not resolve to actual accounts are omitted from the answer.
        /// Both accountInfo and the result may be empty but are never null.
        /// </summary>
        /// <param name="accountInfos">Names or SIDs to convert</param>
        public Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(
            IEnumerable<AccountInformation> accountInfos)
        {
            alive();
            return farmFacade.GetFullAccountInfo(accountInfos);
        }

    #endregion

    #region IdentityInfoRequester partial implementation
        /// <summary>
        /// Check the given access token and report back if it is valid or expired. Access tokens may
        /// be compared against each other and cached.
        /// </summary>
        /// <param name="accessToken">The token to check, it must not be null.</param>
        /// <returns>Whether the token is valid, or expired, and with what duration.</returns>
        public AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken accessToken)
        {
            alive();
            return farmFacade.CheckAccessTokenWithAccountInfo(accessToken);
        }

        /// <summary>
        /// Given a token which has the necessary account information like SIDs or
        /// a User Principal Name, this should use this information to fill in the information
        /// about the user, and let the caller know it was done.  This is async especially
        /// when the identity info will be requested from a remote service that we connect
        /// to.  This can be blocking, however--just invoke the callbacks inline if we don't
        /// do any async processing.  We'll also have async to the callbacks since the user
        /// data may be obtained from different sources.  This request should be guaranteed
        /// to be locked on the accesstoken so that we can only request identity one at
        /// a time.
        /// </summary>
        /// <param name="token">token to fill in the user identity from</param>
        public void fillInUserIdentityInfo(SIDBasedToken token)
        {
            alive();
            AccessTokenValidity av = farmFacade.GetFillInUserIdentityInfo(token);
            // Any non-success validation result is reported as an unknown user, and the result's
            // details are not passed on.
            if (!av.ValidationResult.IsSuccess)
            {
                throw new SourceIOException("UserNotFound", null);
            }
        }

    #endregion

    #region PasswordChanger partial implementation

        /// <summary>
        /// Change the password to the new password after authenticating with old password.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword)
        {
            alive();
            return farmFacade.ChangePassword(token, oldPassword, newPassword);
        }


        /// <summary>
        /// Determine if the MPS Server supports reporting password re-entry and subscription state.
        /// </summary>
        public bool GetWorkflowSupported()
        {
            // This goes through the FarmFacade property, so it throws after disposal, like the
            // methods that call alive().
            return FarmFacade.IsWorkflowSupported();
        }

        /// <summary>
        /// Returns the list of subscription events.
        /// This throws a SourceIOException if the source doesn't support this (non MPS5 sources)
        /// or there was an access error.
        /// The returned SubscriptionState list will be non-null even if there are no events
        /// </summary>
        /// <param name="accessToken">access token of the user</param>
        public List<SubscriptionState> GetSubscriptionStates(AccessToken accessToken)
        {
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException("Access token required for subscription event transaction", Name, this, null);
            }

            try
            {
                return FarmFacade.GetSubscriptionStates(accessToken, null);
            }
            catch (TransactionStatusException e)
            {
                // OperationNotPermitted means the farm cannot report subscription states at all,
                // so it is not treated as an access problem.
                if (e.ErrorId == "OperationNotPermitted")
                {
                    // this is a rare exception case that will be thrown for back-level farms (prior to
                    // the release of Password Management feature) and XA6 farms without enough cumulative
                    // updates.
                    throw new SourceIOException("Source does not permit this operation", e);
                }
                else
                {
                    AccessTokenException accessException = AccessStatusConverter.convertToException(e,
                        "Access token exception in subscription status", accessToken, Name, this, this);
                    // Token problems become access exceptions; any other transaction status
                    // becomes a SourceIOException.
                    throw accessException != null ? accessException : new SourceIOException(e);
                }
            }
        }

    #endregion

    #region ISource partial implementation

        /// <summary>
        /// Return a QueryResult for the given query and user environment.
        /// The QueryResult contains all resources (applications, folders, etc) described by
        /// the query, if they can be found, along with status information if
        /// not all resources could be found.
        /// The query and user environment will not be null.
        /// No reference should be keep to either one after the call returns.
        /// </summary>
        /// <param name="query">Description of resources to find (never null)</param>
        /// <param name="env">Description of user doing the request (never null)</param>
        /// <returns>QueryResult (never null)</returns>
        public QueryResult findResources(Query query, Context env)
        {
            alive();
            // A context without a token for this farm means this source does not apply to the
            // user, so it reports notApplicable, not an error.
            AccessToken accessToken = env.getAccessToken(farmConfig.Name);
            if ( accessToken == null )
                return QueryResult.notApplicable();

            List<Resource> allResources = new List<Resource >();
            QueryStatus status = QueryStatus.Success;

            QueryInspectionInfo queryInfo = QueryInspectionInfo.inspectQuery(query, farmConfig.Name);

            // With no requested types the search is skipped and the filter runs over an empty
            // list, giving a successful empty result.
            if (queryInfo.getResourceTypesToRequest().Count > 0)
            {
                status = findResources(allResources, env, queryInfo);
            }

            List<Resource> resources = query.filter(allResources);

            PerfTimer.record("MPSSource.findResources(Done - " + farmConfig.Name + ")");
            WingTraceHelper.LaunchTracer.WriteInformation("Found {0} (out of {1}) resources for {2}", resources.Count, allResources.Count, query);
            return new QueryResult(resources, status);
        }

        /// <summary>
        /// Find all the resources that match the given query.
        /// Returns the status of the search.
        /// </summary>
        private QueryStatus findResources(List<Resource> allResources, Context env, QueryInspectionInfo queryInfo)
        {
            ResourceConverter converter = new ResourceConverter(this);
            HashSet<String> desiredResourceTypes = queryInfo.getResourceTypesToRequest();

            // The displayable search runs when any folder, application, desktop or document type
            // is wanted, and it gets the full requested type set so the converter can filter.
            bool searchForAppsOrFolders = desiredResourceTypes.Contains("Obrotro.Folder") ||
                                          desiredResourceTypes.Contains("Obrotro.MPS.Application") ||
                                          desiredResourceTypes.Contains("Obrotro.MPS.Desktop") ||
                                          desiredResourceTypes.Contains("Obrotro.MPS.Document");

            if (searchForAppsOrFolders)
            {
                findDisplayableResources(allResources, env, converter, queryInfo.getResourceTypesToRequest());
            }
            if (desiredResourceTypes.Contains("Obrotro.MPS.CurrentSessions"))
            {
                findSessionControlResource(allResources, converter);
            }
            QueryStatus status = QueryStatus.Success;
            if (desiredResourceTypes.Contains("Obrotro.MPS.Session"))
            {
                status = findSessionResources(allResources, env, converter, queryInfo);
            }
            return status;
        }

        private void findDisplayableResources(List<Resource> allResources, Context env, ResourceConverter converter, HashSet<String> desiredResourceTypes)
        {
            List<App> appList = findPublishedItems(env);

            List<Resource> displayableResources = converter.BuildAppAndDocResources(farmConfig, appList, env, desiredResourceTypes);

            allResources.AddRange(displayableResources);
        }

        private static void findSessionControlResource(List<Resource> allResources, ResourceConverter converter)
        {
            allResources.Add(converter.BuildSessionControlResource());
        }

        private QueryStatus findSessionResources(List<Resource> allResources, Context env, ResourceConverter converter, QueryInspectionInfo queryInfo)
        {
            // A generic session query drops the timed entry for this token first, so the initial
            // request always reads past the timed cache; later refreshes within the period reuse
            // the cached list.
            if (queryInfo.IsGenericSessionQuery)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("findResources: initial request for reconnectable sessions, clear timed session cache");
                if (timedAppSessionCache != null)
                    timedAppSessionCache.remove(env.getAccessToken(farmConfig.Name));
            }

            AppSet appSet = findReconnectApps(env, queryInfo);
            IEnumerable<Resource> sessionResources = BuildSessionResources(env, appSet.Apps, converter, farmConfig);
            allResources.AddRange(sessionResources);

            QueryStatus status = QueryStatus.Success;
            // The reconnect status is reported only when it outranks Success; otherwise Success is
            // kept.
            if (appSet.Status.isHigherPrecedenceThan(status))
            {
                status = appSet.Status;
            }
            return status;
        }

        /// <summary>
        /// Lookup order is timed cache, then the per-screen session cache, then the farm. Results
        /// from the farm are written back to both caches keyed by whether all sessions were
        /// requested.
        /// </summary>
        private AppSet findReconnectApps(Context env, QueryInspectionInfo queryInfo)
        {
            AppSet answer;

            // Session cache with validity period support, to temporarily fight duplicate session/onscreen refresh
            // race condition
            SessionCache timedSessionCache;
            if (timedAppSessionCache != null)
            {
                timedSessionCache = timedAppSessionCache.get(env.getAccessToken(farmConfig.Name));
                if (timedSessionCache != null)
                {
                        // A timed hit short-circuits both the screen cache and the farm, so within
                        // the validity period the same session list is served again even if the
                        // farm state has changed.
                        answer = timedSessionCache.getSessions(queryInfo.ShouldRequestAllSessions);
                        if (answer != null)
                        {
                            WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} found in TimedSessionCache",
                                            GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
                            return answer;
                        }
                }
            }

            // Normal session cache
            SessionCache sessions = getAppSessionCache(env);
            answer = sessions.getSessions(queryInfo.ShouldRequestAllSessions);
            if (answer != null)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} found in AppSessionCache",
                                GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
                return answer;
            }

            // The token is checked only here, after the caches; a cache hit returns without
            // needing a token.
            AccessToken accessToken = env.getAccessToken(farmConfig.Name);
            if (accessToken == null)
                throw new AccessTokenRequiredException("Access token required to reconnect applications", farmConfig.Name, this, null);

            try
            {
                answer = farmFacade.GetReconnectApps(env, accessToken, queryInfo);
            }
            catch (TransactionStatusException e)
            {
                Exception accessException = AccessStatusConverter.convertToException(e,
                    "Access token exception in reconnect transaction", accessToken, farmConfig.Name, this, this);
                // convertToException returns null when the status is not a token problem; the
                // generic source error is used then.
                throw accessException ?? new SourceIOException(e);
            }

            WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} adding to session caches",
                                            GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
            sessions.setSessions(answer, queryInfo.ShouldRequestAllSessions);

            // Only non-empty answers go into the timed cache, so an empty list is never held past
            // the screen cache and a later query asks the farm again. A fresh SessionCache is used
            // so removal from the timed cache does not touch the screen cache entry.
            if (timedAppSessionCache != null && answer.Apps.Count > 0)
            {
                SessionCache sessionCache = new SessionCache();
                sessionCache.setSessions(answer, queryInfo.ShouldRequestAllSessions);
                timedAppSessionCache.put(env.getAccessToken(farmConfig.Name), sessionCache);
            }

            return answer;
        }

        private string getCacheValidityKey(Context env)
        {
            DeviceInfo deviceInfo = env.ClientDeviceInfo;
            string key = String.Format("{0},{1},{2}",
                                   deviceInfo.getAddress(globalConfig.TrustClientSuppliedAddresses),
                                   deviceInfo.ClientName,
                                   ClientTypeList.Contains(ClientType.RADE) ? "rade" : "not-rade");
            return key;
        }

        /// <summary>
        /// Apps that already have icon data are skipped. Cached images are applied straight away;
        /// only the rest go to the farm in one batch. An app without an icon hash and without icon
        /// data throws.
        /// </summary>
        private void fillInAppIcons(IEnumerable<App> apps)
        {
            List<App> appsWhichNeedImages = new List<App>();
            foreach (App app in apps.Where(app => !HasIconData(app)))
            {
                string appIconKey = app.FullIconHash;

                if (appIconKey == null)
                {
                    throw new SourceIOException("The icons for app " + app.AppName + " are missing and no icon hash is available", null);
                }

                ImageData imageData;
                if (iconsCache.TryGetValue(appIconKey, out imageData))
                {
                    // update icon already present in images cache
                    updateAppFromImageData(app, imageData);
                }
                else
                {
                    appsWhichNeedImages.Add(app);
                }
            }

            // recover images which need to be loaded
            if ( appsWhichNeedImages.Count() > 0 )
                UpdateIconsForApps(appsWhichNeedImages);
        }

        private void UpdateIconsForApps(IEnumerable<App> appsWhichNeedImages)
        {
            // Callers must supply a hash for every app; this rejects the batch before any request
            // if one is missing.
            IEnumerable<App> appsWithoutAHash = appsWhichNeedImages.Where(app => app.FullIconHash == null);
            if (appsWithoutAHash.Count() > 0)
            {
                string missingHashAppNames = String.Join(", ", appsWithoutAHash.Select(app => app.AppName).ToArray());
                string failMessage =
                    string.Format("Trying to retrieve full-icon-data for apps without image hash: [{0}]",
                                  missingHashAppNames);

                throw new SourceIOException(failMessage, null);
            }
            // various apps (such as apps and document apps) may be sharing the same image, to avoid 
            // sending the same image many times, let's first group apps by full icon hash
            IDictionary<string, string> appNameToImageHashLookup = appsWhichNeedImages
                .GroupBy(app => app.FullIconHash)
                .Select(group => group.First()) // pick only one App out of potentially multiple with the same hash
                .ToDictionary(app => app.AppName, app => app.FullIconHash);

            // Num failures could be > 0, we just have to fail hard for now since DS is designed to be retried externally
            string[] hashes = appNameToImageHashLookup.Keys.ToArray();
            Dictionary<string, ImageData> icons;
            try
            {
                icons = farmFacade.FindPublishedItemIcons(hashes);
            }
            catch (TransactionStatusException e)
            {
                throw new SourceIOException("failure requesting icons for applications", e);
            }

            // check that we've received the expected set of icons
            if (hashes.Except(icons.Keys, StringComparer.Ordinal).Count() > 0)
            {
                string failMessage =
                    string.Format("Trying to retrieve full-icon-data for apps without image hash: {0}",
                                  hashes.Except(icons.Keys, StringComparer.Ordinal).ToArrayString());

                throw new SourceIOException(failMessage, null);
            }

            // Re-key the server reply from hash to name. The server keys icons by what the request
            // sent as keys, which are app names from appNameToImageHashLookup, so each entry maps
            // back to its hash here. Example: apps "Word" and "Word Doc" sharing hash "h1" send
            // only "Word"; the reply entry "Word" becomes "h1", and both apps then read "h1"
            // below.
            IDictionary<string, ImageData> imagesFromServerByImageHashKey = icons.ToDictionary(entry => appNameToImageHashLookup[entry.Key],
                                                                   entry => entry.Value);

            // store images in shared icon cache
            foreach (KeyValuePair<string, ImageData> entry in imagesFromServerByImageHashKey)
            {
                // The icon cache is shared across users and keyed by hash, so once stored an image
                // is reused for any app with the same hash.
                iconsCache[entry.Key] = entry.Value;
            }

            // Every app here, including those not sent because another app shared its hash, is
            // filled from the hash-keyed map; this relies on the check above having proved all
            // hashes arrived.
            foreach (App app in appsWhichNeedImages)
            {
                ImageData imageData = imagesFromServerByImageHashKey.GetOrDefault(app.FullIconHash);
                updateAppFromImageData(app, imageData);
            }
        }

        /// <summary>
        /// Apps whose details are found in the cache or on the server are returned with details
        /// set; apps the server returns no details for are left out of the result, not reported as
        /// errors. The cache is keyed by name and sequence number, so a changed sequence number
        /// forces a fresh request.
        /// </summary>
        private List<App> retrieveDetailsForApps(List<App> allApps)
        {
            List<App> detailedApps = new List<App>();

            List<App> appsWithoutDetails = new List<App>();
            foreach (App app in allApps)
            {
                App details = detailsCache[app.AppName, app.SequenceNum]; 
                if (details != null)
                {
                    app.setDetails(details);
                    detailedApps.Add(app);
                }
                else
                {
                    appsWithoutDetails.Add(app);
                }
            }

            if (appsWithoutDetails.Count > 0)
            {
                Dictionary<string, App> detailsFromServerByAppName;
                try
                {
                    detailsFromServerByAppName = farmFacade.FindPublishedItemDetails(appsWithoutDetails.Select(app => app.AppName).ToArray());
                }
                catch (TransactionStatusException e)
                {
                    throw new SourceIOException("failure requesting icons for applications", e);
                }

                List<App> appsWithMissingDetails = new List<App>();
                foreach (App app in appsWithoutDetails)
                {
                    App details = detailsFromServerByAppName.GetOrDefault(app.AppName);
                    if (details == null)
                    {
                        appsWithMissingDetails.Add(app);
                        continue;
                    }

                    app.setDetails(details);
                    detailedApps.Add(app);
                    // Stored under the sequence number from the server details, which may differ
                    // from the list entry's number; a later lookup with the old number misses.
                    detailsCache[app.AppName, details.SequenceNum] = details;
                }

                // It is possible that we'll get an app which doesn't have details. This occurs if
                // a user accesses a farm for the first time which has sensitive apps.  In this instance
                // when the access token is created, we won't give app set data for the sensitive apps
                // because those require an explicit query.  To support this, we don't want to fail
                // but we can't return these apps because we don't have all their information.  In
                // this case, we will just drop them and log it
                if (appsWithMissingDetails.Count > 0)
                {
                    Private.Logging.WingPrivateLogger.LogPartialEnumeration(appsWithMissingDetails.Count, allApps.Count);
                }
            }

            return detailedApps;
        }

        private static void updateAppFromImageData(App app, ImageData imageData)
        {
            app.IconData = imageData.IconData;
            app.FullIconData = imageData.FullIconData;
        }

        /// <summary>
        /// Throws when the context has no token for this farm, unlike findResources, which returns
        /// notApplicable in that case.
        /// </summary>
        private List<App> findPublishedItems(Context env)
        {
            AccessToken accessToken = env.getAccessToken(farmConfig.Name);
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException("ApplistTransaction needs an access token", Name, this, null);
            }

            string validityKey = getCacheValidityKey(env);
            AppsCache appsCache = getAppsCache(env);
            // GetOrAdd runs RetrievePublishedItems only when no entry exists for the token or its
            // validity key differs, so details and icons are fetched at most once per token and
            // device key.
            List<App> allApps = appsCache.GetOrAdd(accessToken,
                                                   validityKey,
                                                   () => RetrievePublishedItems(env, accessToken));
            return allApps;
        }

        private List<App> RetrievePublishedItems(Context env, AccessToken accessToken)
        {
            List<App> appListOnly;
            // We want to retrieve only the list of apps for the user at the screen
            try
            {
                appListOnly = farmFacade.FindPublishedItemsNoDetails(env.ClientDeviceInfo, accessToken,
                                                                      env.AccessConditions, env.ScopeInfo);
            }
            catch (TransactionStatusException e)
            {
                Exception accessException = AccessStatusConverter.convertToException(e,
                    "Access token problem in ApplistTransaction", accessToken, Name, this, this);
                throw accessException ?? new SourceIOException(e);
            }

            List<App> detailsList = retrieveDetailsForApps(appListOnly);

            fillInAppIcons(detailsList);

            return detailsList;
        }

        private static bool HasIconData(App app)
        {
            return app.Icon != null || (app.IconData != null && app.IconData.Count > 0);
        }

        /// <summary>
        /// Each session is matched to the published app of the same name to get display data.
        /// Sessions with no matching app are logged and dropped, so the result can be shorter than
        /// sessionApps. An empty or null list returns before fetching the app list.
        /// </summary>
        private IEnumerable<Resource> BuildSessionResources(Context userEnv, List<App> sessionApps, ResourceConverter converter, MPSFarmConfig farmConfig)
        {
            // Build sessions using sessionApps as the source of session data (2.n) and applist used to 
            // retrieve additional data required to build icon into a session resource.

            List<Resource> resources = new List<Resource>();

            if (CollectionUtils.IsNullOrEmpty(sessionApps))
            {
                return resources;
            }

            List<App> appList = findPublishedItems(userEnv);
            foreach (App sessionApp in sessionApps)
            {
                // Names are compared with case-sensitive Equals; the first match wins.
                App correspondingAppFromPublishingView = appList.FirstOrDefault(item => sessionApp.AppName.Equals(item.AppName));

                if (correspondingAppFromPublishingView != null)
                {
                    Resource resource = converter.BuildSessionResource(sessionApp,
                                                                       correspondingAppFromPublishingView, appList, farmConfig);
                    resources.Add(resource);
                }
                else
                {
                    string sessionAppDetails =
                        String.Format("{0}: {1}: {2}: {3}",
                            sessionApp.PublisherName,
                            sessionApp.HostIdType,
                            sessionApp.HostId,
                            sessionApp.SessionId);

                    Private.Logging.WingPrivateLogger.LogSessionWithNoAppMessage(GetDebugUsername(userEnv), sessionApp.AppName, sessionAppDetails);
                }
            }

            return resources;
        }

        private string getCacheNamespace()
        {
            return "Obrotro.MPSSource." + farmConfig.Name;
        }

        /// <summary>
        /// The apps cache lives in the context's cache of the configured type, under a name
        /// specific to this farm, so farms never share entries.
        /// </summary>
        private AppsCache getAppsCache(Context env)
        {
            Dictionary<string, object> cache = env.getCache(appCacheType);
            string key = getCacheNamespace() + ".UserAppCache";
            return (AppsCache) GetOrCreate(cache, key, () => new AppsCache());
        }

        /// <summary>
        /// Returns the object stored under key in a shared per-context dictionary, creating it once
        /// with initializer. A null value counts as absent, so an initializer that returns null
        /// will be run again on every call. All dictionaries passed here share the single
        /// cacheLock.
        /// </summary>
        private object GetOrCreate(Dictionary<string, object> cache, string key, Func<object> initializer)
        {
            // default doesn't work because it returns null instead, so putting these
            // into the cache fails (that's what I'm using it for)
            object value;
            using (var outerLocker = new Obrotro.DeliveryServices.CoreUtilities.LockingHelpers.UpgradeableReadLocker(cacheLock))
            {
                outerLocker.EnterUpgradeableReadLock();
                value = cache.GetOrDefault(key);
                if (value == null)
                {
                    // we need to get the write lock before clearing the old data
                    using (var innerLocker = new Obrotro.DeliveryServices.CoreUtilities.LockingHelpers.WriteLocker(cacheLock))
                    {
                        innerLocker.EnterWriteLock();
                        // someone may have written the value between us getting the read lock and the write lock

                        value = cache.GetOrDefault(key);
                        if (value == null)
                        {
                            value = initializer();
                            cache[key] = value;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Session lists are held in the per-screen cache under a per-farm key.
        /// </summary>
        private SessionCache getAppSessionCache(Context env)
        {
            Dictionary<string, object> cache = env.ScreenCache;
            string key = getCacheNamespace() + ".UserAppSessionCache";
            return (SessionCache) GetOrCreate(cache, key, () => new SessionCache());
        }

        /// <summary>
        /// Return true if this object is alive (i.e. has not been disposed of).
        /// </summary>
        private bool isAlive()
        {
            // Being alive is the same as farmFacade being non-null, so Dispose is the only way to
            // end it.
            return farmFacade != null;
        }

        /// <summary>
        /// Called by virtually all methods to verify that the
        /// object is alive.  Throws an error if the object
        /// has been disposed of.
        /// </summary>
        private void alive()
        {
            if (!isAlive())
                throw new InvalidOperationException("MPSSourceImpl object used after disposal");
        }

        /// <summary>
        /// Without verbose tracing this returns an empty string, so timestamps appear only in
        /// verbose traces.
        /// </summary>
        private static String GetDebugTime()
        {
            if (!WingTraceHelper.LaunchTracer.TraceVerbose)
            {
                return "";
            }

            return SystemTime.Now.ToString("HH:mm:ss.fff"); // In 24 hour wall-clock format
        }

        /// <summary>
        /// The user identity is read only under verbose tracing; otherwise the placeholder is
        /// logged.
        /// </summary>
        private string GetDebugUsername(Context env)
        {
            string debugUsername = "<unknown>";
            if (WingTraceHelper.LaunchTracer.TraceVerbose)
            {
                AccessToken token = env.getAccessToken(farmConfig.Name);

                if ( token != null )
                    debugUsername = token.UserIdentity;
            }
            return debugUsername;
        }

        /// <summary>
        /// Under verbose tracing, "&lt;null&gt;" means no user key could be made from the token,
        /// which can happen when the context has no token for this farm.
        /// </summary>
        private String GetDebugUserkey(Context env)
        {
            if (!WingTraceHelper.LaunchTracer.TraceVerbose)
            {
                return "<unknown>";
            }

            UserKey key = UserKey.makeUserKey(env.getAccessToken(farmConfig.Name));
            if (key == null)
            {
                return "<null>";
            }
            return key.ToString();
        }
    #endregion
    }
}
