/*
 * Keeps an ESENT-backed PersistentDictionary on local disk and replicates it with peers over a WCF
 * peer mesh, leaving the message exchange to subclasses through RequestEntryInfo and the TChannel
 * contract. The constructor opens the store and reads the replication settings. It then starts the
 * mesh either at once or after a configured delay, and starts a thread-pool wait loop that flushes
 * the store whenever LastUpdate is newer than the last flush. Once the node is open, going online
 * triggers a sync and, if configured, a repeating sync timer, and going offline drops that timer.
 * A fault aborts the node and schedules a fresh start, while a failed create or open retries after
 * five minutes. Stop and Dispose flush the store, end the flush loop and close the mesh and
 * factory.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.PeerResolvers;
using System.ServiceModel.Security;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Microsoft.Isam.Esent.Collections.Generic;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary
{
    /// <summary>
    /// CreateChannelFactory passes this instance to InstanceContext as the duplex callback object,
    /// so messages arriving on TChannel's callback side are dispatched to the subclass.
    /// </summary>
    public abstract class ReplicatedPersistentDictionary<TChannel, TKey, TValue> : IDisposable
       where TChannel : class, IClientChannel
       where TKey : IComparable<TKey>
       where TValue : struct
    {
        /// <summary>
        /// A new value is made for every instance, so two dictionaries, or one that is recreated,
        /// never share it. Here it is only traced and exposed to subclasses.
        /// </summary>
        protected readonly Guid SynchronisationId;

        protected readonly Tracer Tracer = PersistentDictionaryTracer.Tracer;

        /// <summary>
        /// The event starts unsignalled. Each flush round registers a timed wait on it, and setting
        /// it ends the loop at the next wait instead of flushing.
        /// </summary>
        private readonly ManualResetEvent periodicReset = new ManualResetEvent(false);
        /// <summary>
        /// The lock guards only lastUpdate and firstSyncStarted. Entries, MeshNode and the timers
        /// are not read or written under it.
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// The setters give up after one second and throw TimeoutException instead of waiting
        /// indefinitely for the lock.
        /// </summary>
        private readonly TimeSpan WriteLockTimeout = 1.Seconds();
        
        private readonly String DictionaryName;

        /// <summary>
        /// The flush loop compares this with LastWriteToDisk. The protected setter lets subclasses
        /// mark a change so that the next tick writes it.
        /// </summary>
        private DateTime lastUpdate;
        /// <summary>
        /// This becomes true once Synchronise passes its readiness checks, after which
        /// StartReplication skips its own initial sync.
        /// </summary>
        private bool firstSyncStarted;

        /// <summary>
        /// Each timer is created on demand and closed and set to null when it fires or replication
        /// stops, so null normally means nothing is pending.
        /// </summary>
        private System.Timers.Timer DelayedReplicationStartTimer;
        private System.Timers.Timer DelayedReplicationRestartTimer;
        private System.Timers.Timer SynchronisationTimer;

        #region Constructors
        /// <summary>
        /// The dictionary name "Unnamed" is used only in traces and log entries.
        /// </summary>
        protected ReplicatedPersistentDictionary(PersistentDictionarySettings dictionarySettings) : this(dictionarySettings, "Unnamed")
        {
        }

        protected ReplicatedPersistentDictionary(PersistentDictionarySettings dictionarySettings, String dictionaryName)
        {
            if (dictionarySettings == null)
            {
                throw new ArgumentNullException("dictionarySettings");
            }

            // Location is the directory handed to the ESENT PersistentDictionary below, so an
            // empty value is rejected before anything is opened.
            if (String.IsNullOrEmpty(dictionarySettings.Location))
            {
                throw new ArgumentOutOfRangeException("dictionarySettings");
            }

            SynchronisationId = Guid.NewGuid();

            this.Tracer.WriteVerbose("Creating replicated persistent dictionary: {0} with synchronisation id: {1}", dictionaryName, SynchronisationId);

            // Settings must be assigned before InitialiseReplication and StartPeriodicWriteToDisk,
            // which both read it. With no start delay, InitialiseReplication creates and opens the
            // mesh synchronously inside this constructor.
            Settings = dictionarySettings;
            Entries = new PersistentDictionary<TKey, TValue>(dictionarySettings.Location);
            DictionaryName = dictionaryName;
            InitialiseReplication();
            StartPeriodicWriteToDisk();
        }
        #endregion

        public DateTime LastUpdate
        {
            get
            {
                // ReSharper disable AccessToDisposedClosure
                using (var locker = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    // This waits for the read lock with no timeout, unlike the setter, which gives
                    // up after WriteLockTimeout.
                    locker.EnterReadLock();

                    return lastUpdate;
                }
                // ReSharper restore AccessToDisposedClosure
            }

            protected set
            {
                // ReSharper disable AccessToDisposedClosure
                using (var locker = new LockingHelpers.WriteLocker(readerWriterLock))
                {
                    // If another thread holds the lock past the timeout, the value is not stored
                    // and TimeoutException reaches the caller.
                    if (!locker.TryEnterWriteLock(WriteLockTimeout))
                    {
                        throw new TimeoutException();
                    }

                    this.Tracer.WriteVerbose("Setting last update time to: {0} for dictionary at: {1}", value, Settings.Location);
                    lastUpdate = value;
                }
                // ReSharper restore AccessToDisposedClosure
            }
        }

        public bool FirstSynchroniseStarted
        {
            get
            {
                using (var locker = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    locker.EnterReadLock();

                    return firstSyncStarted;
                }
            }

            protected set
            {
                using (var locker = new LockingHelpers.WriteLocker(readerWriterLock))
                {
                    if (!locker.TryEnterWriteLock(WriteLockTimeout))
                    {
                        throw new TimeoutException();
                    }

                    this.Tracer.WriteVerbose("Setting first synchronise called to: {0} for dictionary at: {1}", value, Settings.Location);
                    firstSyncStarted = value;
                }
            }
        }

        /// <summary>
        /// This is the time of the last Flush. Together with LastUpdate it decides whether a timer
        /// tick writes anything.
        /// </summary>
        private DateTime LastWriteToDisk { get; set; }

        /// <summary>
        /// Periodically flush the dictionary to disk
        /// </summary>
        private void StartPeriodicWriteToDisk()
        {
            // ReSharper disable CompareOfFloatsByEqualityOperator
            if (Settings.FlushInterval > TimeSpan.Zero)
            {
            // ReSharper restore CompareOfFloatsByEqualityOperator
                LastWriteToDisk = LastUpdate = SystemTime.Now;
                // Both times were just set equal, so the first tick flushes only if LastUpdate
                // moves on. Resetting the event makes the registered wait time out after
                // FlushInterval instead of returning at once.
                periodicReset.Reset();

                QueueWriteToDisk();

                Tracer.WriteInformation("The replicated dictionary at: {0} will flush to disk at interval: {1}", Settings.Location, Settings.FlushInterval);
            }
            else
            {
                // With a zero or negative interval no wait is ever registered, and the flush
                // inside Stop is the only write this class makes.
                Tracer.WriteWarning("Flush to disk has been disabled for replicated dictionary at: {0}", Settings.Location);
            }
        }

        public void StopPeriodicWriteToDisk()
        {
            if (periodicReset != null)
            {
                // This wakes the pending wait with timeout false, so PeriodicWriteToDisk logs and
                // does not re-register. If a tick is mid-flush at that moment, the wait it
                // registers next returns at once, signalled, so the loop still ends.
                periodicReset.Set();
            }
        }

        private void QueueWriteToDisk()
        {
            // Because executeOnlyOnce is true, each registration fires once, after FlushInterval
            // or on the signal. PeriodicWriteToDisk registers the next one only after it finishes,
            // so ticks never overlap.
            ThreadPool.RegisterWaitForSingleObject(periodicReset, PeriodicWriteToDisk, null, Settings.FlushInterval, true);
        }

        private void PeriodicWriteToDisk(object state, bool timeout)
        {
            // A timeout value of false means periodicReset was set by StopPeriodicWriteToDisk.
            if (!timeout)
            {
                // Ended normally (signaled) - shut down
                Tracer.WriteInformation("Stopping writing periodically to disk for replicated dictionary at: {0} ", Settings.Location);
            }
            else
            {
                // Timed out - write to disk if required, and resubmit
                if ((Entries != null) && (LastUpdate > LastWriteToDisk))
                {
                    // ReSharper disable StringLiteralTypo
                    Tracer.WriteInformation("The replicated dictionary at: {0} is being flushed to disk", Settings.Location);
                    // For example, with a 30 s FlushInterval, an update at 10 s moves LastUpdate
                    // past LastWriteToDisk, so the tick at 30 s flushes and records the time. The
                    // tick at 60 s then finds no newer update and writes nothing.
                    Entries.Flush();
                    LastWriteToDisk = SystemTime.Now;
                }
                else
                {
                    Tracer.WriteVerbose("Nothing to write to disk for the replicated dictionary at: {0}", Settings.Location);
                }

                // The wait is re-registered only after a timeout, so the loop runs until
                // periodicReset is set.
                QueueWriteToDisk();
            }
        }

        /// <summary>
        /// Stops replication, and ensures that the dictionary is flushed to disk if periodic flush is enabled
        /// </summary>
        public void Stop()
        {
            // This flushes whatever FlushInterval or LastUpdate say, and does so before the loop
            // and the mesh are stopped.
            if (Entries != null)
            {
                // ReSharper disable StringLiteralTypo
                Tracer.WriteInformation("The replicated dictionary at: {0} is being flushed to disk", Settings.Location);
                Entries.Flush();
                LastWriteToDisk = SystemTime.Now;
            }

            StopPeriodicWriteToDisk();
            StopReplication();
        }

        /// <summary>
        /// Entries becomes null after Dispose, and the flush loop and Stop check for that before
        /// touching the store.
        /// </summary>
        protected PersistentDictionary<TKey, TValue> Entries { get; private set; }
        public PersistentDictionarySettings Settings { get; private set; }

        /// <summary>
        /// This is copied from the replication settings in InitialiseReplication, and stays 0 when
        /// replication is off.
        /// </summary>
        protected int ChunkSize { get; set; }

        /// <summary>
        /// A non-null value means a node exists (see MeshExists), whether or not it is open.
        /// RestartReplication sets it back to null, as does a successful CloseMesh.
        /// </summary>
        protected TChannel MeshNode { get; set; }
        private DuplexChannelFactory<TChannel> channelFactory;
        private InstanceContext instanceContext;
        /// <summary>
        /// This is true only while OpenMesh runs, so OnFaulted, which may run on another thread,
        /// leaves the retry to OpenMesh's catch block.
        /// </summary>
        private volatile bool openingMesh;

        public void StartReplication()
        {
            // Return if mesh has already been created
            if (MeshExists())
            {
                return;
            }

            // Return if the mesh node could not be created
            if (!CreateMeshNode())
            {
                return;
            }

            // Handlers are attached before Open so that online, offline and fault events raised
            // while the node opens reach this instance.
            RegisterForMeshEvents();

            // OpenMesh catches communication failures itself and schedules a restart, so execution
            // continues here after a failed open. Synchronise then returns early because
            // IsMeshReady is false.
            OpenMesh();

            // Return if already sync'd
            if (FirstSynchroniseStarted)
            {
                // After a restart that follows an earlier sync, the first sync and the timer are
                // left to OnOnline.
                return;
            }

            // Kick off sync of data, it is async, 
            // so will do its own thing, when its ready
            Synchronise();

            // This runs even if the open failed. Each tick then does nothing until the node is
            // opened and online.
            ScheduleSynchronisation();
        }

        /// <summary>
        /// The timers are stopped first so that none of them fires StartReplication or Synchronise
        /// while the node and the factory are being closed, in that order.
        /// </summary>
        public void StopReplication()
        {
            // Halts scheduled synchronisation, if its running
            StopScheduledSynchronisation();

            // Cancel any pending delayed start or restart
            var startTimer = DelayedReplicationStartTimer;
            // The field is cleared before its timer is closed, so null means nothing is pending.
            DelayedReplicationStartTimer = null;
            if (startTimer != null)
            {
                startTimer.Close();
            }

            var restartTimer = DelayedReplicationRestartTimer;
            DelayedReplicationRestartTimer = null;
            if (restartTimer != null)
            {
                restartTimer.Close();
            }

            CloseMesh();
            CloseChannelFactory();
        }

        public void RestartReplication()
        {
            // Abort is used rather than Close for the node and the factory. Errors are only
            // traced, and both fields are nulled regardless, so the StartReplication reached
            // through ScheduleReplicationStart, now or after the start delay, builds a new node.
            Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Restarting Replication...");

            // If delayed start is currently running then close it
            if (DelayedReplicationStartTimer != null)
            {
                DelayedReplicationStartTimer.Close();
            }

            // If synchronisation is scheduled, then halt it
            if (SynchronisationTimer != null)
            {
                // The timer is disabled but not closed, so the next ScheduleSynchronisation
                // re-enables the same timer without adding a second Elapsed handler.
                SynchronisationTimer.Enabled = false;
            }

            // If there is a mesh node object
            if (MeshNode != null)
            {
                // Clear it
                try
                {
                    MeshNode.Abort();
                    Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Replication node was aborted");
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("[ReplicatedPersistentDictionary] Error aborting the Replication node: {0}", ex);
                }
                finally
                {
                    MeshNode = null;
                }
            }

            // If there is an open channel factory
            if (channelFactory != null)
            {
                // Abort it
                try
                {
                    channelFactory.Abort();
                    Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Channel factory was aborted");
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("[ReplicatedPersistentDictionary] Error aborting channel factory: {0}", ex);
                }
                finally
                {
                    channelFactory = null;
                }
            }

            // Schedule a replication start 
            ScheduleReplicationStart();
        }

        public bool IsMeshReady
        {
            get
            {
                // This requires an existing node in the Opened state. Whether peers can be reached
                // is checked separately by IsMeshOnline.
                return MeshExists() && (MeshNode.State == CommunicationState.Opened);
            }
        }

        #region Replication Scheduling and Synchronisation
        /// <summary>
        /// This is called from StartReplication and from every OnOnline. The timer is built once
        /// and then reused, so repeated calls only re-enable it.
        /// </summary>
        private void ScheduleSynchronisation()
        {
            if (!Settings.ReplicationSettings.IsPeriodicallySynchronising)
            {
                Tracer.WriteVerbose("[ReplicatedPersistentDictionary] Not periodically synchronising.");
                return;
            }

            Tracer.WriteInformation("[ReplicatedPersistentDictionary] Scheduling Synchronisation after: {0} minutes", Settings.ReplicationSettings.SynchronisationPeriod.TotalMinutes);

            if (SynchronisationTimer == null)
            {
                SynchronisationTimer = new System.Timers.Timer()
                {
                    AutoReset = true,
                    Enabled = false,
                    // ReSharper disable PossibleLossOfFraction
                    Interval = Settings.ReplicationSettings.SynchronisationPeriod.TotalMilliseconds
                    // ReSharper restore PossibleLossOfFraction
                };

                SynchronisationTimer.Elapsed += PeriodicSynchronisation;
            }

            SynchronisationTimer.Enabled = true;
            SynchronisationTimer.Start();
        }

        private void StopScheduledSynchronisation()
        {
            if (SynchronisationTimer == null)
            {
                return;
            }

            Tracer.WriteVerbose("Stopping scheduled synchronisation for replicated dictionary: {0}", DictionaryName);
            // Closing releases the timer, and nulling it makes the next ScheduleSynchronisation
            // build a fresh one.
            SynchronisationTimer.Close();

            SynchronisationTimer = null;
        }

        /// <summary>
        /// This runs on a thread-pool thread each period. Synchronise checks readiness again, so
        /// ticks while the node is closed or offline do nothing.
        /// </summary>
        private void PeriodicSynchronisation(object sender, System.Timers.ElapsedEventArgs e)
        {
            Synchronise();
        }

        public void Synchronise()
        {

            // Both checks are needed, because an opened node can still be offline with no peers.
            // The subclass's RequestEntryInfo is called only when both pass.
            if (!IsMeshReady)
            {
                Tracer.WriteVerbose("[Synchronise] Mesh node is not ready");
                return;
            }

            if (!IsMeshOnline())
            {
                Tracer.WriteVerbose("[Synchronise] Not online, unable to synchronise");
                return;
            }

            Tracer.WriteVerbose("Starting Synchronisation. Making initial entry info request...");
            // The flag is set before the request, so it means a sync was started, not that it
            // finished.
            FirstSynchroniseStarted = true;

            RequestEntryInfo();
        }

        /// <summary>
        /// Subclasses issue the first request of the sync exchange here, while the base class
        /// decides only when that happens.
        /// </summary>
        protected abstract void RequestEntryInfo();
        #endregion

        protected bool MeshExists()
        {
            return MeshNode != null;
        }

        #region Security
        /// <summary>
        /// Both this and ApplyReplicationSecurity keep their defaults (null and false) when
        /// replication is off, so Demand then returns at once.
        /// </summary>
        private Authorizer ReplicationRole { get; set; }

        private bool ApplyReplicationSecurity { get; set; }

        /// <summary>
        /// Demands the ReplicationRole, iff ApplyReplicationSecurity is true
        /// It will not be false unless the endpoint authentication mode has been disabled.
        /// </summary>
        protected void Demand()
        {
            // Security is skipped only when the endpoint authentication mode is none, as set
            // in InitialiseReplication.
            if (!ApplyReplicationSecurity)
            {
                return;
            }

            if (ReplicationRole == null)
            {
                PersistentDictionaryLogger.NoReplicationAuthorizer();
                // The refusal is logged, and the caller receives SecurityAccessDeniedException
                // instead of being let through.
                throw new SecurityAccessDeniedException();
            }

            ReplicationRole.Demand();
        }
        #endregion

        #region Replication Start and Restart
        private void InitialiseReplication()
        {
            // When the section is missing or Replicate is false, the dictionary acts as a local
            // store only, with no mesh, no timers and no security.
            if ((Settings.ReplicationSettings == null) || !Settings.ReplicationSettings.Replicate)
            {
                return;
            }

            ChunkSize = Settings.ReplicationSettings.ChunkSize;
            // Security depends only on the endpoint's authentication mode. Any mode other than
            // none means Demand is checked.
            ApplyReplicationSecurity = Settings.ReplicationSettings.Endpoint.AuthenticationSettings.Mode != AuthenticationMode.none;
            // An Authorizer is built from the same endpoint settings only when security applies.
            ReplicationRole = ApplyReplicationSecurity ? new Authorizer(Settings.ReplicationSettings.Endpoint) : null;

            if (!ApplyReplicationSecurity)
            {
                PersistentDictionaryLogger.ReplicationSecurityDisabled();
            }

            ScheduleReplicationStart();
        }

        /// <summary>
        /// This is used both at construction and after RestartReplication, so the configured start
        /// delay also applies to every restart.
        /// </summary>
        private void ScheduleReplicationStart()
        {
            if (Settings.ReplicationSettings.IsReplicationStartDelayed)
            {
                Tracer.WriteInformation("[ReplicatedPersistentDictionary] Replication will begin after {0} minutes", Settings.ReplicationSettings.DelayReplicationStart.TotalMinutes);

                // Delay starting the request for data
                DelayedReplicationStartTimer = new System.Timers.Timer
                {
                    AutoReset = false,
                    Enabled = false,
                    // ReSharper disable PossibleLossOfFraction
                    Interval = Settings.ReplicationSettings.DelayReplicationStart.TotalMilliseconds
                    // ReSharper restore PossibleLossOfFraction
                };
                DelayedReplicationStartTimer.Elapsed += DelayedReplicationStart;
                DelayedReplicationStartTimer.Enabled = true;
                DelayedReplicationStartTimer.Start();

                return;
            }

            Tracer.WriteInformation("[ReplicatedPersistentDictionary] Attempting to immediately start replication");
            // This runs synchronously on the caller's thread, which may be the constructor's.
            StartReplication();
        }

        /// <summary>
        /// This is the fixed retry used after a failed channel creation or open. It goes through
        /// RestartReplication, which adds any start delay, so 5 minutes (300000 ms) plus a 2-minute
        /// start delay means 7 minutes before the next attempt.
        /// </summary>
        private void ScheduleReplicationRestart()
        {
            // Delay starting the request for data
            DelayedReplicationRestartTimer = new System.Timers.Timer
            {
                AutoReset = false,
                Enabled = false,
                // ReSharper disable PossibleLossOfFraction
                Interval = 5.Minutes().TotalMilliseconds
                // ReSharper restore PossibleLossOfFraction
            };
            DelayedReplicationRestartTimer.Elapsed += DelayedReplicationRestart;
            DelayedReplicationRestartTimer.Enabled = true;
            DelayedReplicationRestartTimer.Start();
        }

        private void DelayedReplicationStart(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The start runs before this timer is closed. A failed start stores its retry in the
            // separate restart timer field.
            StartReplication();
            DelayedReplicationStartTimer.Close();

            DelayedReplicationStartTimer = null;
        }

        private void DelayedReplicationRestart(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The field is cleared before restarting because, when the start is not delayed, a
            // repeated failure stores a new timer in this field through CreateMeshNode or
            // OpenMesh, and clearing it afterwards would lose that timer.
            DelayedReplicationRestartTimer.Close();

            DelayedReplicationRestartTimer = null;

            RestartReplication();
        }

        #endregion

        #region Channel Factory
        private DuplexChannelFactory<TChannel> CreateChannelFactory()
        {
            instanceContext = new InstanceContext(this);
            // The cast requires the replication endpoint's binding to be a NetPeerTcpBinding. Any
            // other binding throws InvalidCastException here, which CreateMeshNode's catch does
            // not handle.
            var binding = (NetPeerTcpBinding)Settings.ReplicationSettings.Endpoint.GetBinding();

            // In Custom mode the configured resolver client endpoint is used, with a DNS identity
            // for this host's name. Any other configured mode falls back to PNRP.
            if (Settings.ReplicationSettings.ResolverSettings.Mode == PeerResolverMode.Custom)
            {
                Tracer.WriteVerbose("[Replication] Custom Peer Resolver end-point: {0}", Settings.ReplicationSettings.ResolverSettings.ClientEndpoint.Uri);
                binding.Resolver.Mode = PeerResolverMode.Custom;
                // ReSharper disable PossibleNullReferenceException
                binding.Resolver.Custom.Address = new EndpointAddress(Settings.ReplicationSettings.ResolverSettings.ClientEndpoint.Uri, EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                // ReSharper restore PossibleNullReferenceException
                binding.Resolver.Custom.Binding = Settings.ReplicationSettings.ResolverSettings.ClientEndpoint.GetBinding();
            }
            else
            {
                Tracer.WriteVerbose("[Replication] PNRP Peer Resolver");
                binding.Resolver.Mode = PeerResolverMode.Pnrp;
            }

            Tracer.WriteVerbose("[Replication] Replication end-point: {0}", Settings.ReplicationSettings.Endpoint.Uri);
            // ReSharper disable AssignNullToNotNullAttribute
            var factory = new DuplexChannelFactory<TChannel>(instanceContext, binding, new EndpointAddress(Settings.ReplicationSettings.Endpoint.Uri));
            // ReSharper restore AssignNullToNotNullAttribute

            if (Settings.ReplicationSettings.Endpoint.AuthenticationSettings.Mode != AuthenticationMode.none)
            {
                // ReSharper disable RedundantBoolCompare

                var hasMessageSecurity = binding.Security.Mode == SecurityMode.Message || binding.Security.Mode == SecurityMode.TransportWithMessageCredential;

                // ReSharper restore RedundantBoolCompare
                factory.ConfigurePeerFactory(Settings.ReplicationSettings.Endpoint, hasMessageSecurity);
            }

            return factory;
        }

        private void CloseChannelFactory()
        {
            // With no factory, for example after RestartReplication or an earlier close, there is
            // nothing to do.
            if (channelFactory == null)
            {
                return;
            }

            try
            {
                channelFactory.Close();
                Tracer.WriteVerbose("Channel factory closed for: {0}", DictionaryName);
            }
            catch (Exception ex)
            {
                // If a graceful close fails, the factory is aborted instead, and the field is
                // nulled either way.
                channelFactory.Abort();
                Tracer.WriteError("Error closing channel factory: {0} was {1}", DictionaryName, ex);
            }
            finally
            {
                channelFactory = null;
            }
        }
        #endregion

        #region Mesh
        private bool CreateMeshNode()
        {
            // Errors from building the factory are not caught here and reach the caller.
            channelFactory = CreateChannelFactory();

            try
            {
                // Only InvalidOperationException from CreateChannel is caught and retried after
                // five minutes. The factory stays in channelFactory until the later
                // RestartReplication aborts it.
                MeshNode = channelFactory.CreateChannel();
            }
            catch (InvalidOperationException ex)
            {
                PersistentDictionaryLogger.FailedToCreateReplicationChannel(ex);

                // retry 
                ScheduleReplicationRestart();
                return false;
            }

            // CreateChannel returned without throwing, so this is true unless it returned null.
            return MeshExists();
        }

        #region Mesh Event Hooks
        private void RegisterForMeshEvents()
        {
            // Handlers are attached to each new node. Because nodes are replaced rather than
            // reopened, handlers are not added twice to the same node.
            var onlineStatusExtension = MeshNode.GetProperty<IOnlineStatus>();

            onlineStatusExtension.Online += OnOnline;
            onlineStatusExtension.Offline += OnOffline;

            MeshNode.Faulted += OnFaulted;
        }

        private void OnOnline(object sender, EventArgs e)
        {
            PersistentDictionaryLogger.ReplicationOnline(DictionaryName);

            // Each time the node goes online, it syncs once and makes sure the periodic timer is
            // running.
            Synchronise();
            ScheduleSynchronisation();
        }
        private void OnOffline(object sender, EventArgs e)
        {
            // No periodic ticks run while the node is offline.
            PersistentDictionaryLogger.ReplicationOffline(DictionaryName);

            if (SynchronisationTimer != null)
            {
                SynchronisationTimer.Close();

                // Will be recreated when we get back online
                SynchronisationTimer = null;
            }
        }

        private void OnFaulted(object sender, EventArgs e)
        {
            PersistentDictionaryLogger.ReplicationFaulted(DictionaryName);

            // A fault raised while opening is handled by OpenMesh, which schedules the retry.
            if (openingMesh)
            {
                return;
            }

            // Outside Open, a fault aborts the node and the factory immediately and schedules a
            // new start.
            RestartReplication();
        }
        #endregion
        
        protected bool IsMeshOnline()
        {
            // Check there is a mesh node
            if (!MeshExists())
            {
                return false;
            }

            // Determine if online
            var onlineStatus = MeshNode.GetProperty<IOnlineStatus>();

            // This is false when the node exposes no IOnlineStatus. Otherwise it reflects the peer
            // channel's own online flag.
            return (onlineStatus != null) && onlineStatus.IsOnline;
        }

        private void OpenMesh()
        {
            // The flag stays set for the whole Open call, including when Open throws, and the
            // finally block always clears it.
            openingMesh = true;
            try
            {
                MeshNode.Open();
                PersistentDictionaryLogger.ReplicationOpened(DictionaryName, MeshNode.LocalAddress.Uri);

                // An opened node with no peers is only logged as offline, not treated as a
                // failure. A later Online event triggers the sync.
                if (!IsMeshOnline())
                {
                    PersistentDictionaryLogger.ReplicationOffline(DictionaryName);
                }
            }
            catch (CommunicationException ex)
            {
                // Only CommunicationException is retried. Any other exception propagates to
                // StartReplication's caller after the flag is cleared.
                PersistentDictionaryLogger.FailedToOpenMesh(ex);

                ScheduleReplicationRestart();
            }
            finally
            {
                openingMesh = false;
            }
        }

        private void CloseMesh()
        {
            if (!MeshExists())
            {
                return;
            }

            try
            {
                // The field is nulled only after Close returns, so the trace below is written only
                // for a successful close.
                MeshNode.Close();
                MeshNode = null;
                Tracer.WriteVerbose("Replication node closed for: {0}", DictionaryName);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("Error closing Replication node: {0} was {1}", DictionaryName, ex);
            }
        }
        #endregion

        ~ReplicatedPersistentDictionary()
        {
            // Dispose(false) returns immediately, so finalization does no work here. Only an
            // explicit Dispose flushes and closes anything.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || (Entries == null))
            {
                return;
            }

            // Stop flushes and shuts down replication while Entries is still open. The store is
            // then disposed and cleared, so a second Dispose finds Entries null and returns.
            Stop();

            Entries.Dispose();
            Entries = null;
        }
    }
}
