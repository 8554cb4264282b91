namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.Linq;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;

    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.SubscriptionsStore;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;    
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
    using Obrotro.DeliveryServices.Wcf.Configuration;    
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;

    /// <summary>
    /// A Subscriptions Service service
    /// </summary>
    // If a Single instance service is not used then the replicated dictionary calls will time
    // out if the synchroniser and the client are co-located.
    [ServiceBehaviorAttribute(
        UseSynchronizationContext = false, 
        InstanceContextMode = InstanceContextMode.Single)]
    [Localizable(false)]
    public class SubscriptionsSynchronisationService : ISubscriptionsSynchronise, IWcfServiceControl, IDisposable
    {
        public const int DefaultChunkSize = 100;
        private const string SyncServiceLocation = "Obrotro/Subscriptions/SubscriptionsSynchroniser";

        //
        // The current synchronisation state
        //
        private bool SynchroniseExceuted { get; set; }

        /// <summary>
        /// Gets the per cluster synchronisation state
        /// </summary>
        public SynchronisationState SynchronisationState { get; private set; }

        /// <summary>
        /// The subscription synchroniser settings
        /// </summary>
        public SubscriptionsSynchroniserSettings SubscriptionsSynchroniserSettings { get; private set; }

        /// <summary>
        /// The Service Control settings for this service
        /// </summary>
        public ServiceControlSettings Settings { get; private set; }

        //
        // Handle next sync task flag
        //
        private bool HandleNextSynchronisationTask { get; set; }

        /// <summary>
        /// Gets or sets the settings synchronisation manager.
        /// </summary>
        /// <value>The settings synchronisation manager.</value>
        public ReplicatedSettingsManager SettingsSynchronisationManager { get; private set; }

        /// <summary>
        /// Gets or sets the synchronisation notification manger.
        /// </summary>
        /// <value>The synchronisation notification manger.</value>
        public ReplicatedNotificationManager SynchronisationNotificationManger { get; private set; }

        //
        // Authorization actions
        //
        private Authorizer AccessRole { get; set; }

        /// <summary>
        /// A time offset for the synchronisation to ensure that they dont start synchronising at the same time
        /// </summary>
        /// <returns>the offset based on the position in the cluster</returns>
        public int SynchronisationOffset
        {
            get
            {
                // The index is held in a static field, so it is worked out once per process and
                // shared by every instance.
                if (clusterIndex == -1)
                {
                    // Host names are matched ignoring case.
                    clusterIndex = ClusterHelper.GetClusterMembers().FindIndex(
                                                                0, 
                                                                s => ServerInfo.LocalServer.Hostname.Equals(s, StringComparison.OrdinalIgnoreCase));
                }

                // A staggered start per cluster member. For example, the third member in the list
                // (index 2) gets 2 * 10 = 20. When the local host is not in the member list,
                // FindIndex returns -1, the offset is -10, and the lookup runs again on every
                // read.
                return clusterIndex * OffsetPerClusterInstance;
            }
        }
        
        private static int clusterIndex = -1;
        private const int OffsetPerClusterInstance = 10;        
        /// <summary>
        /// Static, so a later OnServiceHostCreated replaces the timer for every instance.
        /// </summary>
        private static System.Timers.Timer synchronisationTimer;
        private SynchronisationMetrics metrics; 

        /// <summary>
        /// Initialises a new instance of the <see cref="SubscriptionsSynchronisationService"/> class.
        /// </summary>
        /// <param name="serviceControlSettings">The service control settings.</param>
        /// <param name="synchronisationSettings">The synchronisation settings.</param>
        public SubscriptionsSynchronisationService(
            ServiceControlSettings serviceControlSettings, 
            SubscriptionsSynchroniserSettings synchronisationSettings)
        {
            Settings = serviceControlSettings;
            SubscriptionsSynchroniserSettings = synchronisationSettings;
        }

        private void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
        }

        #region IWcfServiceControl
        /// <summary>
        /// Called by the service host after the instance has been created.
        /// </summary>
        /// <param name="serviceControlSettings">The instance's configured settings</param>
        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnCreated");
        }

        /// <summary>
        /// Called after the service has been stopped and prior to dispose.
        /// </summary>
        public void OnStopping()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnStopping");

            // The manager is only stopped here. It is disposed later in Dispose.
            if (SettingsSynchronisationManager != null)
            {
                SettingsSynchronisationManager.Stop();
            }

            // Stop the timer
            if (synchronisationTimer != null)
            {
                synchronisationTimer.Stop();
            }

            if (metrics != null)
            {
                metrics.Dispose();
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnStopping");
        }

        /// <summary>
        /// Called just after the service has been created. 
        /// </summary>
        /// <param name="host">
        /// The service host instance.
        /// </param>
        /// <remarks>
        /// Can be used by the instance to modify the host.
        /// </remarks>
        public void OnServiceHostCreated(ServiceHost host)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? string.Empty : " not");

            host.AddServiceEndpoint(typeof(ISubscriptionsSynchronise), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            // Exceptions thrown by the operations, including store lookup failures, reach remote
            // callers without their details.
            host.IncludeExceptionDetailInFaults(false);

            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            SettingsSynchronisationManager = new ReplicatedSettingsManager(SubscriptionsSynchroniserSettings.DictionarySettings);

            SynchronisationNotificationManger = new ReplicatedNotificationManager(
                                                                                SubscriptionsSynchroniserSettings.LocalClusterNotificationSettings);
            // Hooked up before the timer is configured, so peer announcements can already suppress
            // the first scheduled tick.
            SynchronisationNotificationManger.NotificationReceived += SynchronisationNotificationManger_NotificationReceived;

            // Cluster synchronisation times and the ReadStateData/WriteStateData values are all
            // held through the replicated settings manager.
            SynchronisationState = new SynchronisationState(SettingsSynchronisationManager);

            // If the Service is not enabled, all other endpoints will still work
            if (Settings.Enabled)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnServiceHostCreated: Creating Access Role");
                // AccessRole is only created when the endpoint is enabled. Every contract
                // operation goes through Authorize, which uses it.
                AccessRole = new Authorizer(Settings.Endpoint, @"accessSubscriptionSynchroniser");
            }

            metrics = new SynchronisationMetrics();
            SynchroniseExceuted = false;
            // The timer is created disabled. ConfigureNextRunTimer only starts it when RunSchedule
            // has entries, so with an empty schedule a run only happens through
            // NotifySynchronisationStart.
            synchronisationTimer = new System.Timers.Timer { Enabled = false };
            synchronisationTimer.Elapsed +=
                new System.Timers.ElapsedEventHandler(synchronisationTimer_Elapsed);

            // Start the scheduled Sync's
            ConfigureNextRunTimer();

            // The first tick runs unless a peer announces a run first.
            HandleNextSynchronisationTask = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SubscriptionsSynchronisationService"/> class.
        /// </summary>
        ~SubscriptionsSynchronisationService()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases resources held by the instance of the the SubscriptionsSynchronisationService class
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <value>true</value> to release both managed and unmanaged resources; <value>false</value>
        /// to release only unmanaged resources.
        /// </param>
        /// <remarks>
        /// This method should be overridden by derived classes when they require custom cleanup.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path releases nothing. The manager and timer are only released by
            // Dispose().
            if (!disposing)
            {
                return;
            }

            if (SettingsSynchronisationManager != null)
            {
                SettingsSynchronisationManager.Dispose();
                SettingsSynchronisationManager = null;
            }

            if (synchronisationTimer != null)
            {
                synchronisationTimer.Dispose();
                // Cleared so that OnStopping and later calls see no timer.
                synchronisationTimer = null;
            }
        }
        #endregion

        #region ISubscriptionsSynchronise
        /// <summary>
        /// Get the subscriptions keys for a subscriptions manager updated since a given time 
        /// </summary>
        /// <param name="updatedSince">Date Time to return the keys from</param>
        /// <param name="storeName">name of the store</param>
        /// <returns>
        /// string using carriage return as a line seperator with the subscription keys
        /// </returns>
       public Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName)
       {
           Authorize();

           // For better responsiveness, ask for the new data specifically since our last update.
           var subscriptionsManager = GetSubscriptionsManager(GetStoreServiceName(storeName));

           // The stream holds one subscription key per line.
           return subscriptionsManager.GetAllSubscriptionsKeysUpdatedSince(updatedSince);
       }

        /// <summary>
        /// Gets the subscriptions with the associated keys
        /// </summary>
        /// <param name="subscriptionKeys">List of Subscriptions to get</param>
        /// <param name="storeName">name of the subscription store</param>
        /// <returns>
        /// Subscription information
        /// </returns>
        public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName)
        {
            Authorize();

            var subscriptionsManager = GetSubscriptionsManager(GetStoreServiceName(storeName));

            return subscriptionsManager.GetSubscriptionsByKeys(subscriptionKeys);
        }

        /// <summary>
        /// Triggers this instance to start a full synchronisation with all remote subscription stores.
        /// </summary>
        public void NotifySynchronisationStart()
        {
            Authorize();
            OnSubscriptionSynchroniseStart();
        }

        /// <summary>
        /// Reads the value stored under the specified key
        /// </summary>
        /// <param name="key">the key</param>
        /// <returns>
        /// The data assoicated with the key
        /// </returns>
        public object ReadStateData(string key)
        {
            Authorize();
            return SynchronisationState.ReadData(key);
        }

        /// <summary>
        /// Writes the value for the specified key
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="data">The data</param>
        public void WriteStateData(string key, object data)
        {
            Authorize();
            SynchronisationState.WriteData(key, data);
        }

        #endregion ISubscriptionsSynchronise


        /// <summary>
        /// Handles the Elapsed event of the synchronisationTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private void synchronisationTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick is skipped only when a peer announced a run since the last tick. The flag is
            // reset straight after, so at most one tick in a row is skipped.
            if (HandleNextSynchronisationTask)
            {
                OnSubscriptionSynchroniseStart();
            }

            HandleNextSynchronisationTask = true;
        }

        private void OnSubscriptionSynchroniseStart()
        {
            try 
            {
                // start publishing service metrics
                metrics.Start();

                SubscriptionsSynchroniserLogger.SynchronisationStarted();
                // Captured before any remote call, so the next run asks each cluster for changes
                // from before this run began. Changes made while this run is fetching are fetched
                // again rather than missed.
                var now = DateTime.UtcNow;
                SynchroniseExceuted = true;

                // SynchroniseExceuted is set just before this call because the next interval is
                // calculated from it.
                ConfigureNextRunTimer();
                // Peers that receive this announcement set HandleNextSynchronisationTask to false.
                // Their next timer tick then skips its run, so the clusters do not all run the
                // same scheduled synchronisation.
                NotifyClusterUpdate();
                
                // merge and deduple
                var storeCollection = SubscriptionsSynchroniserSettings.Clusters.SelectMany(clusterStore => clusterStore.Stores).Select(store => store.Name).Distinct().ToList();
                // These lists are filled across every store in this run and are not cleared
                // between stores.
                var successfulClusters = new List<string>();
                var failedClusters = new List<string>();
                var clustersToAdvance = new HashSet<string>();

                // Store names are taken once across all clusters, so each local store is written
                // once with data from every cluster that hosts it.
                foreach (var storeName in storeCollection)
                {
                    var combinedStoreUpdates = new List<SubscriptionInfoWithUserName>();           
               
                    // get collection of updates from all clusters
                    var updatesCount = GetRemoteStoreData(storeName, combinedStoreUpdates, successfulClusters, failedClusters);

                    // update subscriptions metrics
                    metrics.UpdateSubscriptionsFound(updatesCount);

                    // With no updates from any cluster, nothing is written and no cluster's
                    // synchronisation time moves forward. The next run therefore asks from the
                    // same point again.
                    if (combinedStoreUpdates.Any())
                    {
                        // Duplicates are keyed on UserName plus ResourceId, and the record with
                        // the newest UpdatedDate wins. For example, copies dated 10:00 and 10:05
                        // keep only the 10:05 one. On equal dates the sort is stable, so the copy
                        // collected first wins, which follows the configured cluster order.
                        try
                        {
                        // remove duplicates
                        // use the latest updated subscription if duplicates found
                        var deduped =
                            combinedStoreUpdates.GroupBy(
                                sub => new { sub.UserName, sub.ResourceId },
                                (key, grp) => grp.OrderByDescending(ord => ord.UpdatedDate).FirstOrDefault()).ToList();

                            // get local store to update
                            var manager = GetSubscriptionsManager(GetStoreServiceName(storeName));

                            // update subscriptions metrics
                            metrics.UpdateSubscriptionsSynchronised(deduped.Count);

                            // update local store
                            deduped.ForEach(manager.AddOrUpdateSubscription);
                            
                            // update synchronisation state per successful cluster
                            foreach (var cluster in successfulClusters)
                            {
                                // Clusters listed as successful are moved forward after all stores.
                                // Clusters that failed for any store keep their old time, so their
                                // changes are requested again on the next run.
                                clustersToAdvance.Add(cluster);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A local write failure is logged and not rethrown, and the next store
                            // is still processed. Synchronisation times are not moved forward for
                            // this store, although some records may already be written.
                            SubscriptionsSynchroniserLogger.LocalDataStoreError(storeName, ex);
                        }
                    }
                }

                foreach (var cluster in clustersToAdvance.Except(failedClusters))
                {
                    SynchronisationState.SetLastClusterSynchronisationTime(cluster, now);
                }

                SubscriptionsSynchroniserLogger.SynchronisationCompleted();
            }
            finally
            {
                // Metrics are stopped even when the run throws. Exceptions from outside the
                // per-store try still reach the caller.
                metrics.Stop();
            }
        }

        // helper method to collate store data from remote clusters
        private int GetRemoteStoreData(string store, List<SubscriptionInfoWithUserName> combinedStoreUpdates, List<string> successfulClusters, List<string> failedClusters)
        {
            var updatesCount = 0;
            // Only enabled clusters that define this store are asked for data.
            foreach (var cluster in SubscriptionsSynchroniserSettings.Clusters.Where(cls => cls.GetStore(store) != null && cls.Enabled))
            {
                try
                {
                    var subscriptionDeltas = new List<SubscriptionInfoWithUserName>();
                    // Deltas go into a per-cluster list first, so a cluster that fails part-way
                    // through its export adds nothing to the combined updates. The start point is
                    // that cluster's own last successful synchronisation time.
                    ExportRemoteSubscriptions(store, cluster, SynchronisationState.GetLastClusterSynchronisationTime(cluster.Name), subscriptionDeltas.Add, DefaultChunkSize);
                    // This counts records before duplicates are removed. The synchronised metric
                    // uses the count after they are removed.
                    updatesCount = updatesCount + subscriptionDeltas.Count;
                    combinedStoreUpdates.AddRange(subscriptionDeltas);

                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(
                        "SubscriptionSynchroniserService.OnSubscriptionSynchroniseStart: Found {0} updated subscriptions for cluster '{1}' store '{2}'",
                        subscriptionDeltas.Count,
                        cluster.ClusterAddress, 
                        store);

                    successfulClusters.Add(cluster.Name);
                }
                catch (EndpointNotFoundException ex)
                {
                    // An unreachable endpoint is logged apart from other errors. Either way the
                    // cluster is marked failed and the remaining clusters are still asked.
                    SubscriptionsSynchroniserLogger.RemoteClusterUnavailable(cluster.ClusterAddress, store, ex);
                    failedClusters.Add(cluster.Name);
                }
                catch (Exception ex)
                {
                    SubscriptionsSynchroniserLogger.RemoteClusterError(cluster.ClusterAddress, store, ex);
                    failedClusters.Add(cluster.Name);
                }
            }

            return updatesCount;
        }

        /// <summary>
        /// Raises the cluster notification.
        /// </summary>
        private void NotifyClusterUpdate()
        {
            var notification = new SynchronisationNotificationEventArgs(
                                   SynchronisationNotificationEventArgs.NotificationType.HandleNextSynchronisationRun,
                                   ServerInfo.LocalServer.Hostname);

            SynchronisationNotificationManger.RaiseNotification(notification);
        }

        private void SynchronisationNotificationManger_NotificationReceived(
            object sender, SynchronisationNotificationEventArgs e)
        {
            switch (e.Notification)
            {
                case SynchronisationNotificationEventArgs.NotificationType.HandleNextSynchronisationRun:
                    HandleNextSynchronisationTask = false;
                    break;
                default:
                    return;
            }            
        }

        /// <summary>
        /// Configures the next sync run timer.
        /// </summary>
        private void ConfigureNextRunTimer()
        {
            if (SubscriptionsSynchroniserSettings.RunSchedule.Count > 0)
            {
                synchronisationTimer.Interval = Scheduling.CalculateTimeUntilNextRun(
                    SubscriptionsSynchroniserSettings.RunSchedule,
                    SynchroniseExceuted,
                    SynchronisationOffset).TotalMilliseconds;

                synchronisationTimer.Enabled = true;
                synchronisationTimer.Start();
            }
        }

        /// <summary>
        /// Returns an instance of SubscriptionsSynchroniser client based on the cluster configuration provided
        /// </summary>
        /// <param name="cluster">configuration to be used by client</param>
        /// <returns>a SubscriptionsSynchroniser client instance</returns>
        private static SubscriptionsSynchroniserClient GetSubscriptionsSynchroniserClient(Cluster cluster)
        {
            var endpoint = new Uri(new Uri(string.Format("net.tcp://{0}", cluster.ClusterAddress)), SyncServiceLocation);
            // Streamed transfer matches GetChangedSubscriptionKeys, which returns the keys as a
            // Stream.
            var client = new SubscriptionsSynchroniserClient(
                new DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data.
                    SubscriptionsSynchroniserClientSettingsBase
                {
                    Enabled = true,
                    Endpoint = new ClientEndpointBase
                    {
                        Uri = endpoint,
                        AuthenticationMode = cluster.AuthenticationMode,
                        CloseTimeout = cluster.CloseTimeout,
                        SendTimeout = cluster.SendTimeout,
                        OpenTimeout = cluster.OpenTimeout,
                        TransferMode = TransferMode.Streamed
                    }
                });

            return client;
        }

        /// <summary>
        /// Returns the subscription manager associated with a given subscription store service id
        /// </summary>
        /// <param name="storeServiceId">subscription store service id</param>
        /// <returns>The associated Replicated Subscription manager</returns>
        private static ReplicatedSubscriptionManager GetSubscriptionsManager(string storeServiceId)
        {
            var serviceControl = ServiceLocation.GetInstance<IWcfServiceControl>(storeServiceId);
            // A registered control of any other type is treated as a missing service.
            var storeService = serviceControl as SubscriptionStoreServiceService;

            if (storeService == null)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteError("SubscriptionsSynchronisationService.GetSubscriptionsManager: " + 
                    "Service with id '{0}' does not exist.", storeServiceId);
                throw new InvalidOperationException("The requested service does not exist.");
            }
            
            if (storeService.SubscriptionsManager == null)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteError("SubscriptionsSynchronisationService.Authorize: The subscriptions manager has not been created");
                throw new InvalidOperationException("The subscriptions manager has not been created");
            }

            return storeService.SubscriptionsManager;
        }

        /// <summary>
        /// Converts the store's friendly name to the store's service id
        /// </summary>
        /// <param name="storeFriendlyName">friendly name of the store</param>
        /// <returns>The service id for the store</returns>
        private static string GetStoreServiceName(string storeFriendlyName)
        {
            var webInstance = FindWebInstance(storeFriendlyName);
            return webInstance.ServiceRef;
        }

        /// <summary>
        /// Finds the web instance by a givien friendly store name
        /// </summary>
        /// <param name="storeFriendlyName">friendly name of the store</param>
        /// <returns>
        /// An IFeatureInstance instance of the web feature instance
        /// </returns>
        /// <exception cref="Exception">if the store could not be found</exception>
        private static WebApplicationInstance FindWebInstance(string storeFriendlyName)
        {
            IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
            var instances = fwController.FeatureInstances;
            // The first instance whose web application friendly name matches, ignoring case, is
            // used.
            foreach (var item in instances)
            {
                var webInstance = GetWebInstance(fwController, item);

                if (webInstance != null
                    && string.Equals(webInstance.ServiceFriendlyName, storeFriendlyName,
                                                              StringComparison.OrdinalIgnoreCase))
                {
                    return webInstance;
                }
            }

            // During a synchronisation run this is caught and logged as a local store error.
            // Through the contract operations it reaches the caller.
            throw new Exception("No specified Store found");
        }

        /// <summary>
        /// Gets the web instance of the specific IFeatureInstance
        /// </summary>
        /// <param name="frameworkController">The framework controller instance</param>
        /// <param name="instance">The feature </param>
        /// <returns>
        /// Web instance of the specified IFeatureInstance it
        /// is associated with
        /// </returns>
        private static WebApplicationInstance GetWebInstance(
            IFrameworkController frameworkController, IFeatureInstance instance)
        {
            // Walks up the parent chain until a WebApplicationInstance is found. An empty parent
            // Guid ends the walk with null, and so does a parent that GetInstance cannot return.
            while (instance != null)
            {
                if (instance is WebApplicationInstance)
                {
                    return instance as WebApplicationInstance;
                }

                if (instance.ParentInstance == Guid.Empty)
                {
                    return null;
                }

                instance = frameworkController.GetInstance(instance.ParentInstance);
            }

            return null;
        }

        /// <summary>
        /// Exports subscriptions from a remote consumer
        /// </summary>
        /// <param name="storeName">store name as in the store's configuration file Name</param>
        /// <param name="cluster">The cluster object containing the cluster's configuration</param>
        /// <param name="lastUpdated">Get the store listing of Subscription keys starting from this date</param>
        /// <param name="export">Delegate containing an export call</param>
        /// <param name="chunkSize">Indicates chunk size</param>
        public void ExportRemoteSubscriptions(string storeName, Cluster cluster, DateTime lastUpdated, Action<SubscriptionInfoWithUserName> export, int chunkSize = DefaultChunkSize)
        {
            // An empty store name is also rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(storeName))
            {
                throw new ArgumentNullException("storeName");
            }

            if (export == null)
            {
                throw new ArgumentNullException("export");
            }

            // Create the synchroniser instance
            var serviceClient = GetSubscriptionsSynchroniserClient(cluster);
            
            // Get the list of subscription keys
            var subscriptions = GetSubscriptionKeys(storeName, serviceClient, lastUpdated);
            // No subscription data is requested when there are no changed keys.
            if (subscriptions.Count == 0)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("There are no entries to export.");
                return;
            }

            // Create a container for one chunk's worth of subscription keys
            var currentSubscriptionKeys = new List<string>(chunkSize);

            foreach (string subscriptionKey in subscriptions)                
            {
                // Enlist the subscription key
                currentSubscriptionKeys.Add(subscriptionKey);

                if (currentSubscriptionKeys.Count == chunkSize)
                {
                    // Get a chunk of subscription data from the remote end
                    var results = serviceClient.GetSubscriptions(currentSubscriptionKeys, storeName);
                    
                    // Export each one (get the details about the subscription)
                    foreach (var result in results)
                    {
                        export(result);
                    }

                    // The key list is reused for the next chunk.
                    currentSubscriptionKeys.Clear();
                }
            }

            // If we have any more, export those too
            if (currentSubscriptionKeys.Count > 0)
            {
                // Sends the last, partly filled chunk.
                var results = serviceClient.GetSubscriptions(currentSubscriptionKeys, storeName);
                foreach (var result in results)
                {
                    export(result);
                }
            }
        }

        private static List<string> GetSubscriptionKeys(string storeName, SubscriptionsSynchroniserClient serviceClient, DateTime updatedSince)
        {
            // The whole key list is read into memory and the stream is closed before any
            // subscription data is requested.
            using (var subscriptionKeys = serviceClient.GetChangedSubscriptionKeys(updatedSince, storeName))
            {
                var keys = new List<string>();

                using (var reader = new StreamReader(subscriptionKeys))
                {
                    string line;
                    // Each line is taken as a key exactly as read, so empty lines and repeated
                    // keys are kept. Repeated records are removed later by the duplicate check.
                    while (!reader.EndOfStream && (line = reader.ReadLine()) != null)
                    {
                        keys.Add(line);
                    }
                }

                return keys;
            }
        }
    }
}
