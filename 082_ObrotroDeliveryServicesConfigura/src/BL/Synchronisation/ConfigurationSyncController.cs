/*
 * Coordinates configuration replication between a source host and the other members of a cluster,
 * from the requesting side and from the receiving side. On the requesting side, UpdateAllServers
 * (or UpdateServer for a single pair) starts a background thread that opens a replication proxy
 * per target and asks it to pull configuration. Completion events then record per-server results
 * in ServiceState, and when the last one arrives the cluster result is recorded. On the receiving
 * side, UpdateHostConfiguration runs Update, which pulls framework properties, tenants, replicated
 * folders, features, instances, files, configuration files and certificates from the source proxy,
 * reporting progress back after each of up to 11 steps, and then restarts affected services. All
 * state is static and shared: updateThread marks an active run, UpdateServerProxies holds
 * outstanding proxies, and the persisted ServiceState is what the State snapshot reads back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Factories;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation
{
    /// <summary>
    /// All members are static, so every field below is shared by all callers, the background update
    /// thread and the proxy completion handlers.
    /// </summary>
    public static class ConfigurationSyncController
    {
        #region Private Constants

        /// <summary>
        /// RestartServices restarts this service at the end of every call, even when no modified
        /// service was restarted before it.
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";

        #endregion Private Constants

        #region Private Static Fields

        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;
        /// <summary>
        /// Outstanding proxies keyed by the endpoint URI string they were built from. Entries are
        /// added before each remote call starts and removed in the completion handlers, and an
        /// empty map is how those handlers tell that the last proxy has reported. State also
        /// searches this map by host name to signal timeouts.
        /// </summary>
        private static readonly IDictionary<string, ConfigurationReplicationProxyWrapper> UpdateServerProxies =
            new Dictionary<string, ConfigurationReplicationProxyWrapper>();

        /// <summary>
        /// Number of members still expected to report in an all-servers run. It is set to the
        /// member count before any proxy starts and decremented once per OnServerUpdateCompleted
        /// call, so three members give 3, then 2, 1 and 0.
        /// </summary>
        private static int clusterUpdateMemberCount;

        /// <summary>
        /// Last error reported by any member, or the message of an exception that stopped the run;
        /// an empty string means no failure so far. It is reset at the start of each all-servers
        /// run and persisted as the cluster error by UpdateThreadComplete.
        /// </summary>
        private static string clusterMemberErrorMsg;

        /// <summary>
        /// Non-null while a run started by UpdateServer or UpdateAllServers is active; the start
        /// methods check it to refuse a second run, and the completion paths set it back to null.
        /// </summary>
        private static Thread updateThread;

        #endregion Private Static Fields

        #region Private Static Progress Fields

        /// <summary>
        /// Progress of the local Update run: the total number of steps and the last step reported.
        /// CurrentUpdateProgress derives its percentage from these two fields.
        /// </summary>
        private static int progressStepsToComplete;
        private static int progressCurrentStep;

        #endregion Private Static Progress Fields

        #region Private Static Proxy Fields

        /// <summary>
        /// How long a member may go without a notification before State marks it as failed. This
        /// starting value is replaced by the configured send timeout each time
        /// GetConfigurationClientProxy creates a proxy.
        /// </summary>
        private static TimeSpan proxyOperationTimeout = TimeSpan.FromMinutes(20);

        #endregion Private Static Proxy Fields

        #region Constructors

        /// <summary>
        /// Runs once, before the first use of the class: it starts in Idle, reads the client
        /// settings from configuration, and sets up the default persisted state and the local host
        /// name. If any of these steps throws, type initialisation fails and the class cannot be
        /// used.
        /// </summary>
        static ConfigurationSyncController()
        {
            CurrentUpdateStatus = UpdateStatus.Idle;

            var clientSettingsConfigurationParser = new ConfigurationReplicationClientSettingsConfigurationParser();
            ClientSettings = clientSettingsConfigurationParser.CreateConfigurationReplicationClientSettings();

            ServiceState = new PersistServiceState();
            LocalHostname = ServerInfo.LocalServer.Hostname;
        }

        #endregion Constructors

        #region Internal Properties

        /// <summary>
        /// Read once in the static constructor; every proxy the class creates reuses its
        /// WS-security flag and send timeout, and only the endpoint URI differs.
        /// </summary>
        private static ConfigurationReplicationClientSettingsBase ClientSettings { get; set; }

        /// <summary>
        /// The update status reflects the current status of the sysnchronisation process.
        /// </summary>
        public static UpdateStatus CurrentUpdateStatus { get; private set; }

        /// <summary>
        /// Gets the synchronisation status.
        /// </summary>
        /// <value>The synchronisation status.</value>
        public static SynchronisationState State
        {
            // Builds a snapshot of the cluster run. Reading it also has a side effect: a member
            // whose last notification is older than the timeout while a run is in progress is
            // marked as failed, both in persisted state and in this snapshot.
            get
            {
                var serverUpdateProgress = new List<ServerSynchronisationState>();
                // Sum of the per-server percentages, each of which lies between 0 and 100.
                var totalServerProgress = 0;

                var serverNames = ServiceState.GetServerNames();

                foreach (var serverName in serverNames)
                {
                    totalServerProgress += ServiceState.GetServerLastUpdateProgress(serverName);
                    var lastNotificationTime = ServiceState.GetLastNotificationTime(serverName);
                    var status = ServiceState.GetServerLastUpdateStatus(serverName);

                    // A timeout needs a recorded notification (not MinValue), a notification older
                    // than the timeout, and a run still in progress. For example, a last
                    // notification at 10:00 with a 20 minute timeout is timed out when read at
                    // 10:25, because 10:20 is earlier than 10:25.
                    if (lastNotificationTime != DateTime.MinValue
                        && lastNotificationTime.Add(proxyOperationTimeout) < SystemTime.Now
                        && CurrentUpdateStatus == UpdateStatus.InProgress)
                    {
                        // FirstOrDefault on a dictionary yields a default KeyValuePair whose Value
                        // is null when no proxy targets this host, so the null check below also
                        // covers members that have already completed.
                        var serverInstance = UpdateServerProxies.FirstOrDefault(itm => itm.Value.ClientSettings.Endpoint.Uri.Host.Equals(serverName, StringComparison.OrdinalIgnoreCase));
                        var serverProxy = serverInstance.Value;
                        if (serverProxy != null)
                        {
                            // The failure is written to persisted state so that later reads still
                            // see Failed after the proxy has gone, and the local status is updated
                            // so that this snapshot shows it too.
                            ConfigurationReplicationLogger.SyncNotfificationTimeout(serverName, proxyOperationTimeout.Minutes);
                            ServiceState.SetServerLastSyncError(serverName, string.Format(Resources.SynchronisationTimeout, serverName, proxyOperationTimeout));
                            ServiceState.SetServerLastUpdateStatus(serverName, UpdateStatus.Failed);
                            status = UpdateStatus.Failed;
                            // An error from signalling the proxy is only traced, so the caller
                            // still receives the snapshot.
                            try
                            {
                                //Race condition exist on thread/proxy dispose
                                serverProxy.RaiseTimeoutExceeded();
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteError("ConfigurationSyncController::State: Aborting the WCF proxy due to timeout resulted in the error. {0}", ex);
                            }
                        }
                    }
                    // Progress is read again here instead of reusing the value added to the total
                    // above. Stored times are converted to local time for display.
                    serverUpdateProgress.Add(new ServerSynchronisationState(serverName,
                                                        ServiceState.GetServerLastUpdateProgress(serverName),
                                                        status,
                                                        ServiceState.GetServerLastSyncStartTime(serverName).ToLocalTime(),
                                                        ServiceState.GetServerLastSyncEndTime(serverName).ToLocalTime(),
                                                        ServiceState.GetServerLastSyncError(serverName),
                                                        lastNotificationTime.ToLocalTime()));
                }

                // Cluster percentage is the summed progress over 100 per server. Three servers at
                // 100, 50 and 0 give 150 out of 300, which is 50. With no servers it stays 0,
                // which avoids a division by zero.
                var totalProgressPercentage = 0;
                if (serverNames.Count > 0)
                {
                    Tracer.WriteVerbose("ConfigurationSyncController::State: Calculating overall cluster progress '{0}' server(s), total progress '{1}', cluster percentage '{2}', ", serverNames.Count, totalServerProgress, totalProgressPercentage);
                    totalProgressPercentage = GetRoundedPercentage(totalServerProgress, (100 * serverNames.Count));
                }
                // Combines the local run status and progress, the persisted overall results and
                // synchronisation level, the per-server list, the cluster percentage and the local
                // host's last notification time.
                return new SynchronisationState(LocalHostname,
                                                CurrentUpdateStatus,
                                                CurrentUpdateProgress,
                                                ServiceState.GetLastUpdateStatus(),
                                                ServiceState.GetLastSyncStartTime().ToLocalTime(),
                                                ServiceState.GetLastSyncEndTime().ToLocalTime(),
                                                ServiceState.GetLastSyncError(),
                                                ServiceState.GetSynchronisationLevel(),
                                                serverUpdateProgress,
                                                totalProgressPercentage,
                                                ServiceState.GetLastNotificationTime(LocalHostname).ToLocalTime());
            }
        }

        /// <summary>
        /// Gets the local server hostname.
        /// </summary>
        /// <value>The hostname of the local server.</value>
        public static string LocalHostname { get; private set; }

        /// <summary>
        /// Gets the percentage completion of the current update process.
        /// </summary>
        /// <value>The current update progress as percent.</value>
        public static int CurrentUpdateProgress
        {
            get
            {
                // Percentage of steps reported, computed by integer division: with 11 steps, step
                // 4 gives 400 / 11 = 36 and step 1 gives 9. Before any steps have been set it
                // returns 0 instead of dividing by zero.
                return progressStepsToComplete > 0 ? GetRoundedPercentage(progressCurrentStep, progressStepsToComplete) : 0;
            }
        }

        /// <summary>
        /// A helper property to allow unit test injection of a lightweight persist state interface
        /// </summary>
        private static IPersistServiceState ServiceState { get; set; }

        /// <summary>
        /// A helper property to allow unit test injection of a lightweight configration sync interface
        /// </summary>
        private static IConfigurationSync Synchroniser { get; set; }

        /// <summary>
        /// A helper property to allow unit test injection of a lightweight Configuration Replication proxy interface
        /// </summary>
        private static IConfigurationReplication PrimaryServerProxy { get; set; }

        #endregion Internal Properties

        #region Private Static Properties

        /// <summary>
        /// True only when no local update step is running. Because UpdateAllServers sets
        /// InProgress, this host also refuses UpdateHostConfiguration while it is driving a cluster
        /// run.
        /// </summary>
        private static bool ConfigurationSafe
        {
            get
            {
                return CurrentUpdateStatus == UpdateStatus.Idle
                    || CurrentUpdateStatus == UpdateStatus.Failed
                    || CurrentUpdateStatus == UpdateStatus.Unknown;
            }
        }

        #endregion Private Static Properties

        #region Update a single server

        /// <summary>
        /// Starts the proxy used for synchronising the configuration changes of the specified Configuration Manager or 
        /// Configuration Replication service host.This method is only available to Configuration Management server 
        /// registered as agent
        /// </summary>
        /// <param name="callingHost">The source host name of the calling host</param>
        /// <param name="clusterMemberHostname">The instance of the request server.</param>
        public static void UpdateServer(string callingHost, string clusterMemberHostname)
        {
            // Unlike UpdateAllServers, this does not accept a stopped thread that is still stored,
            // so a new single-server run depends on a completion path having cleared updateThread.
            // It also leaves CurrentUpdateStatus unchanged.
            if (updateThread == null)
            {
                // Drops proxies left over from an earlier run, so that the empty-map check in
                // OnUpdateCompleted reflects only this run.
                UpdateServerProxies.Clear();
                //Start a new processing thread
                updateThread = new Thread(ExecuteUpdateServer);
                // ParameterizedThreadStart takes a single object, so both host names are packed
                // into an array that ExecuteUpdateServer unpacks in the same order.
                updateThread.Start(new object[] { callingHost, clusterMemberHostname });
            }
            else
            {
                Tracer.WriteError("UpdateServer: tried to call ExecuteUpdateServer while not idle");
            }
        }

        /// <summary>
        /// Handler for accepting calls to restart servers in the cluster.
        /// </summary>
        /// <param name="parameters">Server parameters used to client the client proxy</param>
        private static void ExecuteUpdateServer(object parameters)
        {
            var parametersList = (object[])parameters;
            var callingHost = (string)parametersList[0];
            var clusterMember = (string)parametersList[1];
            // Reuses the persisted synchronisation level; when none exists yet (Guid.Empty), a new
            // one is created and persisted so that this run and later runs share it.
            var synchronisationLevel = ServiceState.GetSynchronisationLevel();
            if (synchronisationLevel == Guid.Empty)
            {
                synchronisationLevel = Guid.NewGuid();
                ServiceState.SetSynchronisationLevel(synchronisationLevel);
            }

            ConfigurationReplicationTracer.Tracer.WriteVerbose("ConfigurationSyncController::ExecuteUpdateServer {0} <- {1}", callingHost, clusterMember);
            // The proxy targets callingHost and asks it to update from clusterMember, so here the
            // calling host is the one that pulls configuration.
            var serverUri = string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", callingHost);

            try
            {
                var remoteServerProxy = (ConfigurationReplicationProxyWrapper)GetConfigurationClientProxy(serverUri);
                // The handler is attached and the proxy stored before the remote call starts,
                // because the handler removes the entry and then checks for an empty map.
                remoteServerProxy.ExecuteConfigurationUpdateCompleted += OnUpdateCompleted;
                UpdateServerProxies[serverUri] = remoteServerProxy;

                remoteServerProxy.ExecuteConfigurationUpdate(synchronisationLevel, string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", clusterMember));
            }
            catch (Exception ex)
            {
                // An exception left on this thread would end the process; the thread is released
                // so that a later update can start.
                Tracer.WriteError("ConfigurationSyncController::ExecuteUpdateServer: An exception occured. {0}", ex);
                updateThread = null;
            }
        }

        /// <summary>
        /// Handler for responses from the remote server that it has restarted services
        /// </summary>
        /// <param name="sender">The object that send the event</param>
        /// <param name="args">The event details</param>
        private static void OnUpdateCompleted(object sender, UpdateEventArgs args)
        {
            // The key was the string the proxy's Uri was built from, and OriginalString returns
            // that same string, so the removal below finds the entry.
            var proxy = (ConfigurationReplicationProxyWrapper)sender;
            var uriString = proxy.ClientSettings.Endpoint.Uri.OriginalString;
            ConfigurationReplicationTracer.Tracer.WriteInformation("StartUpdateServer.OnUpdateCompleted {0} {1} {2} '{3}'",
                uriString, args.ResultStatus, args.ServerEndPoint, args.ErrorMessage);

            //Remove the current proxy
            UpdateServerProxies.Remove(uriString);
            // The proxy is closed only after it has left the map, so no other path can reach a
            // closed proxy through UpdateServerProxies.
            proxy.Close();

            // The thread is released only once the last outstanding proxy has completed. A call
            // that fails to start completes on updateThread itself, which is not joined.
            if (UpdateServerProxies.Count == 0)
            {
                if (Thread.CurrentThread != updateThread)
                {
                    updateThread.Join();
                }
                // Clearing the field is what lets UpdateServer accept its next request.
                updateThread = null;
            }
        }

        #endregion // Update a single server

        #region Update all servers

        /// <summary>
        /// Starts the proxies used for synchronising the configuration changes to all hosts in the cluster.
        /// </summary>
        /// <param name="callingHost">The source host name of the calling host</param>
        public static void UpdateAllServers(string callingHost)
        {
            // A new cluster run is allowed when none is recorded or when the recorded thread has
            // already stopped.
            if (updateThread == null || updateThread.ThreadState == ThreadState.Stopped)
            {
                // Set on the calling thread before the worker starts, so State and
                // ConfigurationSafe see the run at once; ExecuteUpdateAllServers then persists
                // this value as the initial cluster status.
                CurrentUpdateStatus = UpdateStatus.InProgress;

                UpdateServerProxies.Clear();

                //Start a new processing thread
                updateThread = new Thread(ExecuteUpdateAllServers);
                updateThread.Start(new object[] { callingHost });
            }
            else
            {
                Tracer.WriteError("UpdateAllServers: tried to call ExecuteUpdateAllServers while not idle");
            }
        }

        /// <summary>
        /// Handler for accepting calls to restart all servers in the cluster.
        /// </summary>
        /// <param name="parameters">Server parameters</param>
        private static void ExecuteUpdateAllServers(object parameters)
        {
            var parametersList = (object[])parameters;
            var callingHost = (string)parametersList[0];

            var synchronisationLevel = ServiceState.GetSynchronisationLevel();
            if (synchronisationLevel == Guid.Empty)
            {
                synchronisationLevel = Guid.NewGuid();
                ServiceState.SetSynchronisationLevel(synchronisationLevel);
            }

            // Resets the cluster-level persisted results for the new run and clears the in-memory
            // error that the completion handlers test.
            ServiceState.SetLastSyncStartTime(SystemTime.Now);
            ServiceState.SetLastSyncError(string.Empty);
            ServiceState.SetLastUpdateStatus(CurrentUpdateStatus);
            clusterMemberErrorMsg = string.Empty;

            ConfigurationReplicationTracer.Tracer.WriteVerbose("ConfigurationSyncController::ExecuteUpdateAllServers {0}", callingHost);

            try
            {
                IConfigurationReaderBL configurationReaderBl = new ConfigurationReaderBL();
                // The calling host is excluded by a case-insensitive comparison, because it is the
                // source that every other member pulls from.
                var clusterMembers =
                    configurationReaderBl
                        .GetClusterMemberNames()
                        .Where(name => !name.Equals(callingHost, StringComparison.OrdinalIgnoreCase))
                        .ToList();

                // Set before any proxy starts, so that no completion can find the count at zero
                // too early.
                clusterUpdateMemberCount = clusterMembers.Count;
                // With no other members the run ends at once as succeeded; UpdateThreadComplete
                // runs on the update thread itself and therefore does not join it.
                if (!clusterMembers.Any())
                {
                    UpdateThreadComplete(UpdateStatus.Succeeded);
                    return;
                }

                // Every member's record is initialised before the first proxy starts, so State
                // lists all members from the beginning with 0 progress. The notification time set
                // here is the point from which the timeout in State is measured.
                foreach (var serverName in clusterMembers)
                {
                    ServiceState.SetServerLastSyncStartTime(serverName, SystemTime.Now);
                    ServiceState.SetServerLastSyncError(serverName, string.Empty);
                    ServiceState.SetServerLastUpdateStatus(serverName, CurrentUpdateStatus);
                    ServiceState.SetServerLastUpdateProgress(serverName, 0);
                    ServiceState.SetLastNotificationTime(serverName, SystemTime.Now);
                }

                foreach (var clusterMember in clusterMembers)
                {
                    // Each member is asked to pull configuration from callingHost.
                    var serverUri = string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", clusterMember);
                    var remoteServerProxy = (ConfigurationReplicationProxyWrapper)GetConfigurationClientProxy(serverUri);

                    ConfigurationReplicationTracer.Tracer.WriteVerbose("ConfigurationSyncController::ExecuteUpdateAllServers, Adding server {0} <- {1}",
                                                                       clusterMember, callingHost);
                    // As in ExecuteUpdateServer, the handler and the map entry are in place before
                    // the remote call, because the handler removes the entry and checks for an
                    // empty map.
                    remoteServerProxy.ExecuteConfigurationUpdateCompleted += OnServerUpdateCompleted;
                    UpdateServerProxies[serverUri] = remoteServerProxy;
                    remoteServerProxy.ExecuteConfigurationUpdate(synchronisationLevel, string.Format("net.tcp://{0}/Obrotro/ConfigurationReplication", callingHost));
                }
            }
            catch (Exception ex)
            {
                // An exception left on this thread would end the process and leave the run in
                // progress, so the run ends as failed instead.
                Tracer.WriteError("ConfigurationSyncController::ExecuteUpdateAllServers: An exception occured. {0}", ex);
                // Kept so that UpdateThreadComplete persists this message as the cluster error.
                clusterMemberErrorMsg = ex.Message;
                UpdateThreadComplete(UpdateStatus.Failed);
            }
        }

        /// <summary>
        /// Processes the response from the remote server that it has restarted services
        /// </summary>
        /// <param name="sender">The object that send the event</param>
        /// <param name="args">The event details</param>
        private static void OnServerUpdateCompleted(object sender, UpdateEventArgs args)
        {
            var proxy = (ConfigurationReplicationProxyWrapper)sender;

            // Decremented first, once per callback, whatever the member's result.
            clusterUpdateMemberCount--;

            var uriString = proxy.ClientSettings.Endpoint.Uri.OriginalString;
            // The host part of the URI is the key for the per-server records in ServiceState,
            // matching the member name the URI was built from.
            var server = proxy.ClientSettings.Endpoint.Uri.Host;

            ConfigurationReplicationTracer.Tracer.WriteInformation("StartUpdateAllServers.OnServerUpdateCompleted {0} {1} {2} '{3}'",
                                                                    uriString, args.ResultStatus, args.ServerEndPoint, args.ErrorMessage);
            // Once any member has failed, clusterMemberErrorMsg stays non-empty, so this and every
            // later completion reports Failed. For example, if member A fails and member B then
            // succeeds, B's callback still yields Failed.
            var clusterStatus = UpdateStatus.Succeeded;

            if (UpdateStatus.Failed == args.ResultStatus)
            {
                var exception = new ServerUpdateConfigurationException(uriString, args.ErrorMessage);
                ConfigurationReplicationLogger.AllServerUpdateFailure(exception);
                //Hold the error in case other cluster members
                //complete without error
                clusterMemberErrorMsg = args.ErrorMessage;
            }

            if (clusterMemberErrorMsg != string.Empty)
                clusterStatus = UpdateStatus.Failed;

            // The per-server record stores the member's own result and error, not the cluster
            // status.
            ServiceState.SetServerLastSyncError(server, args.ErrorMessage);
            ServiceState.SetServerLastSyncEndTime(server, SystemTime.Now);
            ServiceState.SetServerLastUpdateStatus(server, args.ResultStatus);

            //Remove the current proxy
            UpdateServerProxies.Remove(uriString);
            proxy.Close();

            // Only the last callback, which empties the map and brings the count to zero, finishes
            // the run.
            if (UpdateServerProxies.Count == 0 && clusterUpdateMemberCount == 0)
            {
                UpdateThreadComplete(clusterStatus);
            }
        }

        /// <summary>
        /// Ends an all-servers run. It is called either on the update thread (no members, or an
        /// exception) or from the last completion callback on another thread, in which case it
        /// first waits for the update thread to finish. It then persists the cluster error, end
        /// time and outcome.
        /// </summary>
        private static void UpdateThreadComplete(UpdateStatus clusterStatus)
        {
            //Clean up when complete (if managed by thread)
            if (Thread.CurrentThread != updateThread)
            {
                updateThread.Join();
            }
            updateThread = null;

            ServiceState.SetLastSyncError(clusterMemberErrorMsg);
            ServiceState.SetLastSyncEndTime(SystemTime.Now);
            ServiceState.SetLastUpdateStatus(clusterStatus);
            // Set to Idle whatever the outcome; the result remains available through the persisted
            // LastUpdateStatus.
            CurrentUpdateStatus = UpdateStatus.Idle;
        }

        #endregion // Update all servers

        #region Update the configuration

        /// <summary>
        /// Process an configuration update request
        /// </summary>
        /// <param name="synchronisationLevel">The cluster synchronisation level</param>
        /// <param name="proxyEndpoint">The endpoint for the replication proxy.</param>
        /// <returns></returns>
        public static UpdateStatus UpdateHostConfiguration(Guid synchronisationLevel, string proxyEndpoint)
        {
            // Entry point on a receiving host: it checks the source endpoint and then supplies a
            // real synchroniser, a proxy to the source and a fresh persisted state.
            Tracer.WriteVerbose("ConfigurationSyncController::UpdateHostConfiguration: requested. UpdateStatus = {0}. Endpoint = {1}", CurrentUpdateStatus, proxyEndpoint);
            
            if (string.IsNullOrEmpty(proxyEndpoint))
            {
                var ex = new ArgumentNullException("proxyEndpoint", Resources.ServerConfiguration_ConfigurationUpdatedNullSynchroniser);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: Exception with UpdateHostConfiguration method. {0}", ex);
                throw ex;
            }

            // Creating the proxy also refreshes proxyOperationTimeout from the client settings.
            return UpdateHostConfiguration(synchronisationLevel, new ConfigurationSync(), GetConfigurationClientProxy(proxyEndpoint), new PersistServiceState());
        }

        /// <summary>
        /// Process an configuration update request
        /// </summary>
        /// <param name="synchronisationLevel">The cluster synchronisation level</param>
        /// <param name="sync">The synchroniser used to sync configuration</param>
        /// <param name="proxy">The Configuration Replication Service Proxy</param>
        /// <param name="store">The service store</param>
        /// <returns></returns>
        public static UpdateStatus UpdateHostConfiguration(Guid synchronisationLevel, IConfigurationSync sync, IConfigurationReplication proxy, IPersistServiceState store)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ConfigurationSyncController::UpdateHostConfiguration: requested with {0}, {1} and {2}.", sync.GetType().Name, proxy.GetType().Name, store.GetType().Name);
            }

            // Each missing dependency is traced and thrown as an ArgumentNullException before any
            // shared field is changed.
            if (sync == null)
            {
                var ex = new ArgumentNullException("sync", Resources.ServerConfiguration_ConfigurationSyncNullIConfigurationSync);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An exception occured. {0}", ex);
                throw ex;
            }
            if (proxy == null)
            {
                var ex = new ArgumentNullException("proxy", Resources.ServerConfiguration_ConfigurationSyncNullIConfigurationProxy);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An exception occured. {0}", ex);
                throw ex;
            }
            if (store == null)
            {
                var ex = new ArgumentNullException("store", Resources.ServerConfiguration_ConfigurationSyncNullIConfigurationStore);
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An exception occured. {0}", ex);
                throw ex;
            }

            // An update already in progress keeps its own proxy, synchroniser and store.
            if (!ConfigurationSafe)
            {
                Tracer.WriteError("ConfigurationSyncController::UpdateHostConfiguration: An update is already in progress.");
                return UpdateStatus.Failed;
            }

            // These static fields are what Update and its helpers use. Replacing ServiceState also
            // changes the store that State reads from.
            PrimaryServerProxy = proxy;
            Synchroniser = sync;
            ServiceState = store;

            return Update(synchronisationLevel);
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="primarySynchronisationLevel">The cluster synchronisation level</param>
        /// <returns>The status of the request</returns>
        private static UpdateStatus Update(Guid primarySynchronisationLevel)
        {
            // Progress restarts at 0 of 11. Later steps must be reported in increasing order, but
            // steps may be skipped, as happens when the optional steps 6 to 8 do not run.
            ProgressStepsReset(11);
            // When ConfigurationSafe is false, nothing is synchronised, and the method falls
            // through to return Failed.
            if (ConfigurationSafe)
            {
                try
                {
                    // 9%
                    ProgressStepComplete(1, UpdateStatus.PerformingConsistencyChecks);

                    ServiceState.SetLastSyncStartTime(SystemTime.Now);

                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Update configuration process started.");

                    //Get the framework level properties
                    //18%
                    ProgressStepComplete(2, UpdateStatus.RetrievingFrameworkProperties);

                    // The framework properties are also what SynchroniseReplicatedFolders uses
                    // below.
                    var frameworkProperties = PrimaryServerProxy.GetFrameworkLevelProperies();
                    Synchroniser.SynchroniseFrameworkProperties(frameworkProperties);

                    //27%
                    ProgressStepComplete(3, UpdateStatus.RetrievingTenantList);

                    var tenantsInfo = PrimaryServerProxy.GetFrameworkTenants();
                    Synchroniser.SynchroniseTenants(tenantsInfo);

                    //36%
                    ProgressStepComplete(4, UpdateStatus.PerformingReplicatedFolderUpdates);
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Ad-hoc folder files.");
                    SynchroniseReplicatedFolders(frameworkProperties);

                    // Getting and installing feature classes
                    // 45%
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Features.");
                    ProgressStepComplete(5, UpdateStatus.RetrievingFeatureClassesInfo);

                    var featureClassesInfo = PrimaryServerProxy.GetInstalledFeatureClasses();
                    Synchroniser.SynchroniseFeatures(featureClassesInfo);

                    var modifiedServices = new List<FeatureInstanceInfo>();
                    // Instances, groups, instance files and configuration files are synchronised
                    // only when the source reports feature classes. Without any, progress moves
                    // from step 5 (45%) straight to step 9 (81%).
                    if (featureClassesInfo.Count > 0)
                    {
                        Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Instances.");

                        ProgressStepComplete(6, UpdateStatus.RetrievingFeatureInstancesInfo);
                        var featureInstances = PrimaryServerProxy.GetInstantiatedFeatureClasses();
                        Synchroniser.SynchroniseInstances(featureInstances);
                        Synchroniser.SynchroniseGroups(featureClassesInfo);

                        // Replicate the instance support files and directories
                        //63%
                        ProgressStepComplete(7, UpdateStatus.PerformingFileUpdates);
                        SynchroniseInstanceFiles(featureInstances);

                        // Getting and installing configurations
                        if (featureInstances.Count > 0)
                        {
                            //72%
                            ProgressStepComplete(8, UpdateStatus.RetrievingFeatureConfiguration);

                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise configuration files.");

                            // Only top-level instances (with no parent) whose Data holds a
                            // ConfigLocation are candidates for a configuration file copy.
                            foreach (var instance in
                                featureInstances.FindAll(inst => inst.ParentInstance == Guid.Empty && inst.Data != null && inst.Data.ContainsKey("ConfigLocation")))
                            {
                                // The file is fetched when the local hash differs from the
                                // source's or the file at ConfigLocation is missing. Only in that
                                // case is a service instance queued for restart, so changed
                                // support files alone do not restart a service.
                                if (Synchroniser.GetLocalConfigurationFileHash(instance.Id) != instance.ConfigurationFileHashCode
                                    || (instance.Data.ContainsKey("ConfigLocation") && !System.IO.File.Exists(instance.Data["ConfigLocation"])))
                                {
                                    var configFileData = PrimaryServerProxy.GetFeatureConfigurationFile(instance.Id);
                                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Config follows\n {0}", configFileData);
                                    Synchroniser.SynchroniseConfigurationFiles(instance.Id, configFileData);

                                    if (instance.IsService)
                                        modifiedServices.Add(instance);
                                }
                            }
                        }
                    }

                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Synchronise Certificates.");

                    //81%
                    ProgressStepComplete(9, UpdateStatus.RetrievingCertificates);

                    // The local store's thumbprints are sent to the source, and its reply is what
                    // SynchroniseCertificates installs.
                    var trustedCertificates = new CertificateStoreBase();
                    var localThumbprints = trustedCertificates.Certificates.Select(cert => cert.Thumbprint).ToList();
                    var missingCertificates = PrimaryServerProxy.GetMissingStoreCertificates(localThumbprints);

                    Synchroniser.SynchroniseCertificates(missingCertificates);

                    //Notify the MGMT API to expire its cache
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Notify the cluster cache to get updates.");
                    // The cluster member cache is purged only after all configuration has been
                    // written, so a reload sees the new data.
                    ConfigurationReaderBL.PurgeClusterMemberCache();

                    //Restart all of the services that have been affected by the changes
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Restarting modified services.");

                    // 90%
                    ProgressStepComplete(10, UpdateStatus.RestartingServices);

                    // Restarts only the services whose configuration file was replaced, plus the
                    // service in WindowsProcessActivationServiceName.
                    RestartServices(modifiedServices);
                    //Restart all of the Application pools that run out-of-proc applications
                    Synchroniser.StartApplicationPools();

                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Update configuration process complete.");

                    // 100%
                    ServiceState.SetLastSyncError(String.Empty);
                    ServiceState.SetLastUpdateStatus(UpdateStatus.Succeeded);
                    ServiceState.SetSynchronisationLevel(primarySynchronisationLevel);
                    ProgressStepComplete(11, UpdateStatus.Succeeded);

                    CurrentUpdateStatus = UpdateStatus.Idle;
                    return UpdateStatus.Succeeded;
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("ConfigurationSyncController::Update: An exception occured. {0}", ex);
                    // This report can itself throw (step 11 already reached, or the notification
                    // failing), so it must not stop the failure from being recorded.
                    try
                    {
                        ProgressStepComplete(11, UpdateStatus.Failed);
                    }
                    catch (Exception notifyEx)
                    {
                        Tracer.WriteError("ConfigurationSyncController::Update: Progress notification failed. {0}", notifyEx);
                    }

                    // The Failed status is recorded and the exception is rethrown to the caller.
                    // The finally block then sets CurrentUpdateStatus back to Idle, so after the
                    // call the failure is visible only in persisted state.
                    CurrentUpdateStatus = UpdateStatus.Failed;
                    ServiceState.SetLastSyncError(ex.Message);
                    ServiceState.SetLastUpdateStatus(CurrentUpdateStatus);

                    throw;
                }
                finally
                {
                    // Only the wrapper type is closed; other implementations of
                    // IConfigurationReplication are left as they are.
                    var replicationPoxy = PrimaryServerProxy as ConfigurationReplicationProxyWrapper;
                    if (replicationPoxy != null)
                    {
                        replicationPoxy.Close();
                    }

                    // The proxy is released so that the next UpdateHostConfiguration supplies its
                    // own.
                    PrimaryServerProxy = null;

                    ServiceState.SetLastSyncEndTime(SystemTime.Now);
                    CurrentUpdateStatus = UpdateStatus.Idle;
                }
            }

            return UpdateStatus.Failed;
        }

        /// <summary>
        /// Gets the configuration client proxy.
        /// </summary>
        /// <param name="endPointUrl">The end point URL.</param>
        /// <returns></returns>
        private static IConfigurationReplication GetConfigurationClientProxy(string endPointUrl)
        {
            // Side effect: every proxy created through this overload also resets the timeout that
            // State uses to detect silent members.
            proxyOperationTimeout = ClientSettings.Endpoint.SendTimeout;
            return GetConfigurationClientProxy(endPointUrl, ClientSettings.Endpoint.WsSecurityEnabled, ClientSettings.Endpoint.SendTimeout);
        }

        /// <summary>
        /// Gets the configuration client proxy.
        /// </summary>
        /// <param name="endPointUrl">The end point URL.</param>
        /// <param name="wsSecurityEnabled">if set to <c>true</c> [WS security enabled].</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        private static IConfigurationReplication GetConfigurationClientProxy(string endPointUrl, bool wsSecurityEnabled, TimeSpan timeout)
        {
            Tracer.WriteVerbose("ConfigurationSyncController::GetConfigurationClientProxy: Initialising new ConfigurationProxy: Url={0} WsSecurity={1} SendTimeout={2}",
                endPointUrl, wsSecurityEnabled, timeout);

            // The settings section is built in memory, so each proxy gets its own endpoint URI
            // together with the shared security and timeout settings. A malformed URL makes new
            // Uri throw a UriFormatException.
            var configSection = new ConfigurationReplicationClientSettingsConfigurationSection
            {
                ClientEndpoint = new ClientEndpointElement
                {
                    Uri = new Uri(endPointUrl),
                    WsSecurityEnabled = wsSecurityEnabled,
                    SendTimeout = timeout
                }
            };
            IConfigurationReplication configurationProxy = new ConfigurationReplicationProxyWrapper(configSection.ConfigurationReplicationClientSettings);
            return configurationProxy;
        }

        #endregion // Update the configuration

        #region Utilities

        /// <summary>
        /// Resets the progress steps so a new set of tasks can be performed
        /// </summary>
        /// <param name="numberOfSteps">Then number of steps to complete the tasks</param>
        private static void ProgressStepsReset(int numberOfSteps)
        {
            // Must be called before ProgressStepComplete, which checks step numbers against these
            // two values.
            progressStepsToComplete = numberOfSteps;
            progressCurrentStep = 0;
        }

        /// <summary>
        /// Calculate the rounded percentage of 2 int's
        /// </summary>
        /// <param name="currentTotal">The currnt progress completed</param>
        /// <param name="sumTotal">The total amount of process</param>
        /// <returns>A percentage</returns>
        private static int GetRoundedPercentage(int currentTotal, int sumTotal)
        {
            // Integer arithmetic truncates: 150 * 100 / 300 = 50, and 4 * 100 / 11 = 36 rather
            // than 36.4. A sumTotal of zero would divide by zero, which is why both callers check
            // it first.
            return ((currentTotal * 100) / sumTotal);
        }

        /// <summary>
        /// A progress indicator that a specific update step has been completed
        /// </summary>
        /// <param name="stepNumber"></param>
        /// <param name="newStatus"></param>
        private static void ProgressStepComplete(int stepNumber, UpdateStatus newStatus)
        {
            // The step must be greater than the last one reported and no greater than the total.
            // With the last step at 4 of 11, steps 5 to 11 are accepted and 4 or 12 throw.
            if (stepNumber <= progressCurrentStep || stepNumber > progressStepsToComplete)
            {
                var ex = new ArgumentException(Resources.ConfigurationSyncController_InvalidProgressStep, "stepNumber");
                Tracer.WriteError("ConfigurationSyncController::ProgressStepComplete: An exception occured. {0}", ex);
                throw ex;
            }

            Tracer.WriteVerbose("ConfigurationSyncController::ProgressStepComplete: Step {0} - {1} complete, starting step {2} - {3}",
                progressCurrentStep, CurrentUpdateStatus, stepNumber, newStatus);
            
            // Status and step are updated before the notification, so the percentage sent includes
            // this step; a failed notification propagates to Update's catch block.
            CurrentUpdateStatus = newStatus;
            progressCurrentStep = stepNumber;

            Tracer.WriteVerbose("ConfigurationSyncController::ProgressStepComplete: Notfiy remote server of current update progress of '{0}%'", CurrentUpdateProgress);
            PrimaryServerProxy.RemoteServerSyncNotify(newStatus, CurrentUpdateProgress);
        }

        /// <summary>
        /// Synchronises the instance files.
        /// </summary>
        /// <param name="instances">The instances.</param>
        private static void SynchroniseInstanceFiles(IEnumerable<FeatureInstanceInfo> instances)
        {
            foreach (var instance in instances)
            {
                // Fresh lists for each instance; the synchroniser fills them and returns the
                // instance's file path.
                ReplicationFileInfos filesToSync = new ReplicationFileInfos();
                ReplicationFileInfos filesToPurge = new ReplicationFileInfos();

                // Get the file path
                var instanceFilePath = Synchroniser.DetermineInstanceFilesToSynchronise(instance, filesToSync, filesToPurge);

                // Get all the files that were different
                foreach (var fileInfo in filesToSync)
                {
                    // Request the new file from the primary
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Requesting update file {0} for instance {1}.",
                                        fileInfo.Filename, instance.Id);

                    // Each differing file is requested separately from the source.
                    var filedata = PrimaryServerProxy.GetInstanceFile(instance.Id, fileInfo.Filename);

                    // A file the source could not supply is only logged, and synchronisation
                    // continues with the next file.
                    if (filedata.FileData != null)
                    {
                        Synchroniser.SynchroniseUpdatedInstanceFile(instanceFilePath, filedata, instance.ClassType);
                    }
                    else
                    {
                        Tracer.WriteWarning("ConfigurationSyncController::Update: Remote server did not have or could not download the file '{0}'", fileInfo.Filename);
                    }
                }

                // Deletions are applied after the updated files have been written for this
                // instance.
                Synchroniser.SynchroniseDeletedInstanceFiles(instanceFilePath, filesToPurge, instance.ClassType);
            }
        }

        /// <summary>
        /// Synchronises the replicated folders.
        /// </summary>
        /// <param name="properties">The properties.</param>
        private static void SynchroniseReplicatedFolders(FrameworkLevelProperties properties)
        {
            // Sync files from each replicated folder.
            foreach (var replicatedFolder in properties.ReplicationFolders)
            {
                ReplicationFileInfos filesToBeSync = new ReplicationFileInfos();
                ReplicationFileInfos filesToBePurged = new ReplicationFileInfos();

                // Fills the download and delete lists by comparing this folder with the source's
                // file list.
                Synchroniser.DetermineAdhocDirectoryFilesToSynchronise(replicatedFolder.Name, replicatedFolder.ReplicationFiles, filesToBeSync, filesToBePurged);

                // Delete the listed items
                Synchroniser.SynchroniseDeletedReplicatedFolderFiles(filesToBePurged);

                // Get all the files that were different
                foreach (var fileInfo in filesToBeSync)
                {
                    // Request the new file from the primary
                    var filedata = PrimaryServerProxy.GetReplicationFile(fileInfo.Filename);

                    // A null FileData is logged and skipped, as with instance files.
                    if (filedata.FileData != null)
                        Synchroniser.SynchroniseReplicatedFolderFile(filedata);
                    else
                    {
                        Tracer.WriteWarning("ConfigurationSyncController::Update: Remote server did not have or could not download the ad-hoc folder file '{0}'", fileInfo.Filename);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts the services that were impacted by the replication
        /// </summary>
        /// <param name="modifiedServices">The services that were modified during replication</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If there is a failure during restart, continue with other services.")]
        private static void RestartServices(IEnumerable<FeatureInstanceInfo> modifiedServices)
        {
            // Names already restarted during this call, so that no service is restarted twice.
            var restartedServices = new List<string>();
            
            //Step1. Restart all of the serices
            var instances = modifiedServices as IList<FeatureInstanceInfo> ?? modifiedServices.ToList();            
            foreach (var info in instances)
            {
                try
                {
                    // Get the dependency tree
                    Tracer.WriteVerbose("ConfigurationSyncController::Update: Getting the dependent services of '{0}'.", info.ServiceName);
                    // The code starts each entry of the first result again after restarting this
                    // service, and treats the keys of the second result as services this one
                    // needs.
                    var dependentServices = ServiceUtilities.ServiceDependencies(info.ServiceName);
                    var dependencies = ServiceUtilities.DependsOnServices(info.ServiceName);

                    Tracer.WriteVerbose("ConfigurationSyncController::Update: '{0}' dependent services found for '{1}'.", dependentServices.Count(), info.ServiceName);
                    // if we haven't restarted the service already and we are not 
                    // going to restart this service as a result of another dependent
                    // service.
                    if (!restartedServices.Contains(info.ServiceName))
                    {
                        if (dependentServices.Any())
                        {
                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Stopping '{0}' service.", info.ServiceName);
                            ServiceUtilities.StopService(info.ServiceName);
                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Stopped '{0}' service completed.", info.ServiceName);

                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Starting '{0}' service.", info.ServiceName);
                            ServiceUtilities.StartService(info.ServiceName);
                            restartedServices.Add(info.ServiceName);

                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Starting '{0}' service completed.", info.ServiceName);

                            foreach (var service in dependentServices)
                            {
                                Tracer.WriteVerbose("ConfigurationSyncController::Update: Restarting '{0}' service dependent on '{1}'.", service.Key, info.ServiceName);
                                ServiceUtilities.StartService(service.Key);
                                // Dependents are recorded too, so a modified dependent that comes
                                // later in the list is not restarted again.
                                restartedServices.Add(service.Key);

                                Tracer.WriteVerbose("ConfigurationSyncController::Update: Restart '{0}' dependent service completed.", info.ServiceName);
                            }
                        }
                        else if (!dependencies.Any()
                            || !dependencies.Keys.Any(key => instances.Select(info2 => info2.ServiceName).Contains(key)))
                        {
                            // A service that depends on another modified service is restarted along with that service.
                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Restarting '{0}' service.", info.ServiceName);
                            ServiceUtilities.RestartService(info.ServiceName, true);
                            restartedServices.Add(info.ServiceName);
                            Tracer.WriteVerbose("ConfigurationSyncController::Update: Restart '{0}' service completed.", info.ServiceName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged for this service only, and the loop goes on to the next
                    // one.
                    ConfigurationReplicationLogger.ServiceControlStopFailure(ex, info.ServiceName);
                }
            }

            //Step2. Restart the Windows Activate Service
            // I.e. Due to WAS cleanup/reset services and web apps after elevated access have been revoked.
            try
            {
                Tracer.WriteVerbose("ConfigurationSyncController::Update: Restarting {0} service.", WindowsProcessActivationServiceName);
                // Runs whether or not any earlier restart failed.
                ServiceUtilities.RestartService(WindowsProcessActivationServiceName, true);
            }
            catch (Exception ex)
            {
                // A failure here is logged and not rethrown, so Update still goes on to start the
                // application pools.
                ConfigurationReplicationLogger.ServiceControlStartFailure(ex, WindowsProcessActivationServiceName);
            }
        }

        #endregion // Utilities
    }
}
