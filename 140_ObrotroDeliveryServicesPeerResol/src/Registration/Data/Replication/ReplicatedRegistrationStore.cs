namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
    using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
    using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
    using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
    using Obrotro.DeliveryServices.ServiceLocator;

    #endregion

    /// <summary>
    /// Provides a in memory implementation for storing mesh registration entries.
    /// </summary>
    public class ReplicatedRegistrationStore : IRegistrationStore, IRegistrationReplication, IDisposable
    {
        #region Fields

        private static readonly Tracer Tracer = PRSTracer.Tracer;
        /// <summary>
        /// How long a partner that threw is skipped. The log messages print its Minutes property,
        /// which is the minutes component only.
        /// </summary>
        private static readonly TimeSpan DefaultBypassDuration = 15.Minutes();
        /// <summary>
        /// Null unless replication is enabled, endpoints are configured and a factory is
        /// registered; every loop over it runs behind CanReplicate.
        /// </summary>
        private List<ReplicationEndpointWithByPass> replicationEndpoints;
        private Timer synchroniseTimer;

        private readonly MeshCollection meshCollection = new MeshCollection(TimeSpan.FromMinutes(10));

        #endregion

        #region Destructor | Dispose

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicatedRegistrationStore"/> class.
        /// </summary>
        public ReplicatedRegistrationStore(IPeerResolverSettings peerResolverSettings)
        {
            if (peerResolverSettings == null)
            {
                throw new ArgumentNullException("peerResolverSettings");
            }

            this.PeerResolverSettings = peerResolverSettings;
            // Captured once: replacing PeerResolverSettings later through its setter changes
            // neither these settings nor the endpoints built below.
            this.ReplicationSettings = peerResolverSettings.ReplicationSettings;

            // May start the synchronisation timer, so Synchronise can run on another thread about
            // a second after construction, alongside normal calls.
            this.BuildReplicationEndpoints();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ReplicatedRegistrationStore"/> class.
        /// </summary>
        ~ReplicatedRegistrationStore()
        {
            this.Dispose(false);
        }

        #endregion

        #region Properties

        public IPeerResolverSettings PeerResolverSettings { get; set; }

        private IReplicationSettings ReplicationSettings { get; set; }

        private bool CanReplicate
        {
            get
            {
                // False whenever no endpoint was built, even if Replicate is set, for example when
                // no endpoint factory was registered.
                return this.ReplicationSettings != null && this.ReplicationSettings.Replicate && this.replicationEndpoints != null
                       && this.replicationEndpoints.Count > 0;
            }
        }

        #endregion

        #region IRegistrationReplication

        /// <summary>
        /// Returns the key information to determine if a registration
        /// should be replicated and subsequently if we should request 
        /// the content for that registration
        /// </summary>
        /// <returns>Returns the key information to determine if a registration
        /// should be replicated and subsequently if we should request 
        /// the content for that registration</returns>
        public IList<KeyInfo> RequestKeyInfo()
        {
            // Lists every entry, deleted and expired ones included, with its deleted flag, whereas
            // ContentRequest leaves expired entries out. The remote side needs the deleted flags
            // to remove entries it still holds.
            var keyInfos = new List<KeyInfo>();
            foreach (var mesh in this.meshCollection)
            {
                keyInfos.AddRange(
                    mesh.Value.Services.Select(service => service.Value).Select(
                        registrationEntry =>
                        new KeyInfo
                            {
                                Deleted = registrationEntry.State == RegistrationEntry.RegistrationState.Deleted,
                                MeshId = registrationEntry.MeshId,
                                RegistrationId = registrationEntry.Id
                            }));
            }
            return keyInfos;
        }

        /// <summary>
        /// Requests the content from the endpoint that is within the list of keys provided
        /// as long as its not expired and returns all registration entries and mesh registrations
        /// needed to perform a replication of content
        /// </summary>
        /// <param name="ids">An list of registration entry ids that this endpoint should 
        /// retrieve content from</param>
        /// <returns>Returns all registration entries and mesh registrations
        /// needed to perform a replication of content</returns>
        public IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids)
        {
            // ids must not be null. Keys with an unknown mesh, a missing entry or an expired entry
            // are left out, so the result can be shorter than ids and must not be matched to the
            // requests by position.
            var replicationMessages = new List<ReplicationMessage>(ids.Count);
            foreach (KeyValuePair<string, Guid> pair in ids)
            {
                if (this.meshCollection.ContainsKey(pair.Key))
                {
                    RegistrationEntry registrationEntry = this.meshCollection[pair.Key].GetRegistrationById(pair.Value);
                    if (registrationEntry != null && !registrationEntry.HasExpired)
                    {
                        replicationMessages.Add(
                            new ReplicationMessage
                                {
                                    Deleted = registrationEntry.State == RegistrationEntry.RegistrationState.Deleted,
                                    RegistrationEntry = registrationEntry
                                });
                    }
                }
            }
            return replicationMessages;
        }

        /// <summary>
        /// Takes the registration entry provided and tries to update it with the contents of the 
        /// <paramref name="registrationEntry"/>
        /// </summary>
        /// <param name="registrationEntry">The new registration entry to update the mesh with</param>
        public void Update(RegistrationEntry registrationEntry)
        {
            if (registrationEntry == null)
            {
                throw new ArgumentNullException("registrationEntry");
            }

            // Store creates the mesh and adds the entry.
            if (!this.meshCollection.ContainsKey(registrationEntry.MeshId))
            {
                PRSTracer.Tracer.WriteVerbose(
                    "[ReplicatedRegistrationStore.Update] The mesh: {0} was not found, add new registration...", 
                    registrationEntry.MeshId);
                this.Store(registrationEntry);
            }
            else
            {
                MeshEntry mesh = this.meshCollection[registrationEntry.MeshId];
                RegistrationEntry targetEntry = mesh.GetRegistrationById(registrationEntry.Id);
                // The id lookup found nothing but the mesh still reports holding the registration,
                // so it is reset instead of being added a second time.
                if (targetEntry == null)
                {
                    if (mesh.ContainsRegistration(registrationEntry))
                    {
                        mesh.ResetRegistration(registrationEntry);
                    }
                    else
                    {
                        mesh.AddRegistration(registrationEntry);
                    }
                }
                else
                {
                    // For a live entry only Expires is copied; the other fields of the incoming
                    // entry are used only when the held entry is deleted and gets replaced.
                    this.UpdateActualEntry(registrationEntry, targetEntry);
                }
            }
        }

        #endregion

        #region IRegistrationStore Members

        /// <summary>
        /// Returns a bool whether the mesh entry specified currently exists or not
        /// </summary>
        ///<param name="meshId">The id of the mesh entry</param>
        /// <returns>Returns true if the mesh entry exists false otherwise</returns>
        public bool MeshExists(string meshId)
        {
            if (string.IsNullOrEmpty(meshId))
            {
                throw new ArgumentNullException("meshId");
            }

            return this.meshCollection.ContainsKey(meshId);
        }

        /// <summary>
        /// Stores the provided registration entry
        /// </summary>
        /// <param name="registrationEntry">Registration entry to store</param>
        public void StoreRegistrationEntry(RegistrationEntry registrationEntry)
        {
            //everything that happens locally and also 
            //replicated globaly
            this.Store(registrationEntry);
            if (this.CanReplicate)
            {
                // The local change is already applied, so a partner failure never undoes it and
                // never reaches the caller. Where is evaluated lazily, so each endpoint's bypass
                // state is checked just before it is called; a partner that throws is then skipped
                // by every replication call for DefaultBypassDuration.
                foreach (var endpoint in replicationEndpoints.Where(NotBypassed()))
                {
                    try
                    {
                        endpoint.Endpoint.Store(registrationEntry);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteError(
                            "Error replicating registration entry, node will be by-passed for {0} minutes. Error was {1}",
                            DefaultBypassDuration.Minutes,
                            e);
                        endpoint.ByPassFor(DefaultBypassDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the registration specified by the formal parameters.
        /// </summary>
        /// <param name="meshId">The id of the mesh registration.</param>
        /// <param name="registrationId">The id of the service registration.</param>
        public void DeleteRegistration(string meshId, Guid registrationId)
        {
            
            //everything that happens locally and also 
            //replicated globaly
            this.Delete(meshId, registrationId);
            if (this.CanReplicate)
            {
                // Same pattern as StoreRegistrationEntry: local delete first, then each partner
                // not bypassed, with a failure only bypassing that partner.
                foreach (var endpoint in replicationEndpoints.Where(NotBypassed()))
                {
                    try
                    {
                        endpoint.Endpoint.Delete(meshId, registrationId);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteError(
                            "Error replicating removal of registration entry, node will be by-passed for {0} minutes. Error was {1}",
                            DefaultBypassDuration.Minutes,
                            e);
                        endpoint.ByPassFor(DefaultBypassDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a registration entry specified by the given id.
        /// </summary>
        /// <param name="meshId">The id of the mesh registration.</param>
        /// <param name="registrationId">The id of the service registration.</param>
        /// <returns>The registration entry specified by the id.</returns>
        public RegistrationEntry GetRegistrationEntry(string meshId, Guid registrationId)
        {
            if (string.IsNullOrEmpty(meshId))
            {
                throw new ArgumentNullException("meshId");
            }

            // Guid.Empty is rejected here with ArgumentOutOfRangeException, while Delete and
            // Refresh throw ArgumentNullException for it.
            if (registrationId.Equals(Guid.Empty))
            {
                throw new ArgumentOutOfRangeException("registrationId");
            }

            // An unknown mesh gives null, the same result as an unknown id.
            if (!this.MeshExists(meshId))
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.GetRegistrationEntry] Mesh: {0} not found.", meshId);
                return null;
            }

            return this.meshCollection[meshId].GetRegistrationById(registrationId);
        }

        /// <summary>
        /// Refreshes the registration specified by the formal parameters.
        /// </summary>
        /// <param name="meshId">The id of the mesh registration.</param>
        /// <param name="registrationId">The id of the service registration.</param>
        /// <param name="expires">The new expiration date of the registration.</param>
        public void RefreshRegistration(string meshId, Guid registrationId, DateTime expires)
        {
            this.Refresh(meshId, registrationId, expires);
            if (this.CanReplicate)
            {
                // Same pattern as StoreRegistrationEntry; partners are still called even when the
                // local refresh found nothing to update.
                foreach (var endpoint in replicationEndpoints.Where(NotBypassed()))
                {
                    try
                    {
                        endpoint.Endpoint.Refresh(meshId, registrationId, expires);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteError(
                            "Error replicating refresh of registration entry, node will be by-passed for {0} minutes. Error was {1}",
                            DefaultBypassDuration.Minutes,
                            e);
                        endpoint.ByPassFor(DefaultBypassDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the entire registration entry for the registration entries sent to it
        /// not just its expiration date
        /// </summary>
        /// <param name="registrationEntry"><see cref="RegistrationEntry"/> new entry to update the 
        /// old entry with</param>
        public void UpdateRegistrationEntry(RegistrationEntry registrationEntry)
        {
            this.Update(registrationEntry);
            if (this.CanReplicate)
            {
                // Same pattern as StoreRegistrationEntry, after the local Update.
                foreach (var endpoint in replicationEndpoints.Where(NotBypassed()))
                {
                    try
                    {
                        endpoint.Endpoint.Update(registrationEntry);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteError(
                            "Error replicating update of registration entry, node will be by-passed for {0} minutes. Error was {1}",
                            DefaultBypassDuration.Minutes,
                            e);
                        endpoint.ByPassFor(DefaultBypassDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Returns all available peers within the specified mesh.
        /// </summary>
        /// <param name="meshId">The id of the mesh registration.</param>
        /// <returns>All available peers within the specified mesh.</returns>
        public IList<PeerNodeAddress> GetPeerAddresses(String meshId)
        {
            // MeshExists throws for a null or empty meshId, so this throws too rather than
            // returning an empty list.
            if (!this.MeshExists(meshId))
            {
                return new List<PeerNodeAddress>();
            }

            return this.meshCollection[meshId].GetPeerAddresses();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Cleans up dispose resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up dispose resources.
        /// </summary>
        /// <param name="disposing">True is the object is beings dispose; False otherwise.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (this.meshCollection != null)
            {
                this.meshCollection.Dispose();
            }
        }

        #endregion

        #region Replication Logic

        /// <summary>
        /// Synchronize the replicated data store
        /// </summary>
        /// <param name="unused">The unused object parameter.</param>
        public void Synchronise(object unused)
        {
            // The parameter exists only to match the TimerCallback signature. Every exception is
            // logged and swallowed, since one escaping a timer callback would end the process.
            Tracer.WriteVerbose("[Synchronise] Start");
            if (this.CanReplicate)
            {
                try
                {
                    //get the keys that we have from the remote node
                    var keyInfos = this.GetReplicationKeys();

                    // prune what we already have and log we need to remove ones
                    // that we have that are marked as deleted
                    var registrationRequests = this.PruneRegistrationRequests(keyInfos);

                    //request the content for those entries that we don't have
                    // and are not marked as deleted and apply the replication
                    var messages = this.GetReplicationMessages(registrationRequests);

                    //check the content returned and see if we already have it
                    // if not just apply what was returned otherwise apply any removals
                    // the server informed us of
                    this.UpdateFromReplica(messages);
                }
                catch (Exception e)
                {
                    PRSLogger.SynchroniseFailed(e);
                }
            }
            else
            {
                if (Tracer.TraceWarning)
                {
                    Tracer.WriteWarning("[Synchronise] CanReplicate returned false");
                }
            }

            Tracer.WriteVerbose("[Synchronise] End");
        }

        /// <summary>
        /// False for an unknown mesh, an unknown id, or an entry whose IsValid is false; such
        /// entries count as missing and can be overwritten from the remote.
        /// </summary>
        private bool RegistrationEntryExistAndValid(string meshId, Guid registrationId)
        {
            if (!this.meshCollection.ContainsKey(meshId))
            {
                return false;
            }

            RegistrationEntry targetEntry = this.meshCollection[meshId].GetRegistrationById(registrationId);
            
            // we already have this entry in out system and its valid
            return targetEntry != null && targetEntry.IsValid;
        }
        /// <summary>
        /// Decides which keys to ask content for. Example: the remote reports A (not deleted,
        /// unknown here), B (deleted, unknown here) and C (valid here). A is requested, B is
        /// dropped because there is nothing local to delete, and C is requested anyway so its
        /// deleted flag can be checked. Null or empty input gives an empty list, which makes
        /// GetReplicationMessages skip the remote call.
        /// </summary>
        private List<KeyValuePair<string, Guid>> PruneRegistrationRequests(IList<KeyInfo> keyInfos)
        {
            if (keyInfos == null || keyInfos.Count == 0)
            {
                return new List<KeyValuePair<string, Guid>>();
            }

            var prunedKeys = new List<KeyValuePair<string, Guid>>(keyInfos.Count);
            foreach (var keyInfo in keyInfos)
            {
                if (!RegistrationEntryExistAndValid(keyInfo.MeshId, keyInfo.RegistrationId))
                {
                    // we don't have the registration so we need to check if the remote node has
                    // anything to give us short of anything marked as deleted
                    // anything marked as deleted we don't have so don't try and replicate
                    // it since we don't have it locally
                    if (!keyInfo.Deleted)
                    {
                        // we don't have the registration locally and the remote node
                        // has it but isn't making any comments about if it's deleted or not
                        prunedKeys.Add(new KeyValuePair<string, Guid>(keyInfo.MeshId, keyInfo.RegistrationId));
                    }
                }
                else
                {
                    // the registration exists in our system and also exists in the
                    // remote systems system, it must still be there and apply as valid
                    // as it overrode it when getting the key info

                    // we have the registration already either in deleted or valid state
                    // but we still need to see if the remote node has removed the registration
                    prunedKeys.Add(new KeyValuePair<string, Guid>(keyInfo.MeshId, keyInfo.RegistrationId));
                }
            }

            return prunedKeys;
        }
        private IList<KeyInfo> GetReplicationKeys()
        {
            Tracer.WriteVerbose("[GetReplicationKeys] Start");
            IList<KeyInfo> keyInfos = null;
            // Endpoints are asked in order and the first answer wins; a failing endpoint is
            // bypassed and the next one tried. Returns null when every endpoint fails or all are
            // bypassed, which PruneRegistrationRequests turns into an empty list.
            foreach (var endpoint in replicationEndpoints.Where(NotBypassed()))
            {
                try
                {
                    keyInfos = endpoint.Endpoint.RequestKeyInfo();
                    Tracer.WriteVerbose("[GetReplicationKeys] Succeeded");
                    break;
                }
                catch (Exception e)
                {
                    Tracer.WriteError(
                        "Error getting replication keys, node will be by-passed for {0} minutes. Error was {1}",
                        DefaultBypassDuration.Minutes,
                        e);
                    endpoint.ByPassFor(DefaultBypassDuration);
                }
            }

            return keyInfos;
        }

        private IList<ReplicationMessage> GetReplicationMessages(List<KeyValuePair<string, Guid>> keys)
        {
            Tracer.WriteVerbose("[GetReplicationMessages] Start");
            if (keys == null || keys.Count == 0)
            {
                Tracer.WriteVerbose("[GetReplicationMessages] No keys to obtain data for");
                return new List<ReplicationMessage>();
            }

            IList<ReplicationMessage> messages = null;
            // Same first-answer rule as GetReplicationKeys, so the content can come from a
            // different partner than the keys if the first one fails in between. Returns null when
            // none answers; UpdateFromReplica treats null as nothing to apply.
            foreach (var endpoint in replicationEndpoints.Where(NotBypassed()))
            {
                try
                {
                    messages = endpoint.Endpoint.ContentRequest(keys);
                    Tracer.WriteVerbose("[GetReplicationMessages] Replication messages obtained");
                    break;
                }
                catch (Exception e)
                {
                    Tracer.WriteError(
                        "Error getting replication messages, node will be by-passed for {0} minutes. Error was {1}",
                        DefaultBypassDuration.Minutes,
                        e);
                    endpoint.ByPassFor(DefaultBypassDuration);
                }
            }

            return messages;
        }
        /// <summary>
        /// Remote content is applied with the local-only Store and Delete, not
        /// StoreRegistrationEntry or DeleteRegistration, so synchronising never sends these changes
        /// back out to the partners. Entries missing here or not valid are stored unless the remote
        /// marks them deleted; entries held here as valid are deleted locally when the remote marks
        /// them deleted.
        /// </summary>
        private void UpdateFromReplica(IList<ReplicationMessage> replicationMessages)
        {
            if (replicationMessages == null || replicationMessages.Count == 0)
            {
                return;
            }

            foreach (var replicationMessage in replicationMessages)
            {
                var registrationEntry = replicationMessage.RegistrationEntry;
                if (!this.RegistrationEntryExistAndValid(registrationEntry.MeshId, registrationEntry.Id))
                {
                    // we don't have the registration so we need to check if the remote node has
                    // anything to give us short of anything marked as deleted
                    // anything marked as deleted we don't have so don't try and replicate
                    // it since we don't have it locally
                    if (!replicationMessage.Deleted)
                    {
                        // we don't have the registration locally and the remote node
                        // has it but isn't deleted so store it
                        this.Store(registrationEntry);
                    }
                }                
                else
                {
                    // the registration exists in our system and also exists in the
                    // remote systems system, it must still be there and apply as valid
                    // as it overrode it when getting the key info

                    // we have the registration already either in deleted or valid state
                    // but we still need to see if the remote node has removed the registration
                    if (replicationMessage.Deleted)
                    {
                        this.Delete(registrationEntry.MeshId, registrationEntry.Id);
                    }
                }
            }
        }
        private void BuildReplicationEndpoints()
        {
            // ClientEndpoints must not be null once Replicate is true.
            if (this.ReplicationSettings == null || !this.ReplicationSettings.Replicate
                || this.ReplicationSettings.ClientEndpoints.Count == 0)
            {
                PRSTracer.Tracer.WriteVerbose("[BuildReplicationEndpoints] No Endpoints to build...Replication will NOT occur");
                return;
            }

            // Without a factory the endpoint list stays null, CanReplicate is false and no timer
            // is started.
            var endpointFactory = ServiceLocation.GetInstanceOrDefault<IReplicationEndpointFactory>();
            if (endpointFactory == null)
            {
                PRSLogger.NoReplicationEndpointFactory();
                return;
            }

            this.replicationEndpoints = new List<ReplicationEndpointWithByPass>(this.ReplicationSettings.ClientEndpoints.Count);
            foreach (var endpoint in this.ReplicationSettings.ClientEndpoints)
            {
                Tracer.WriteVerbose("Adding Replication Endpoint: {0}", endpoint.Uri);
                this.replicationEndpoints.Add(
                    new ReplicationEndpointWithByPass { Endpoint = endpointFactory.CreateInstance(endpoint) });
            }

            // Due time one second and period -1 ms (Timeout.Infinite), so Synchronise runs exactly
            // once, on a thread-pool thread, about a second after construction, and never repeats.
            // The field keeps the timer reachable; a System.Threading.Timer with no reference left
            // can be collected before it fires. The timer is only created when endpoints were
            // built.
            this.synchroniseTimer = new Timer(this.Synchronise, null, TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(-1));
        }

        #endregion

        #region Update Logic

        /// <summary>
        /// Stores the provided registration entry.
        /// </summary>
        /// <remarks>Unlike <see cref="IRegistrationStore.StoreRegistrationEntry"/> this method only 
        /// stores the entry locally no replication occurs</remarks>
        /// <param name="registrationEntry">Registration entry to store.</param>
        public void Store(RegistrationEntry registrationEntry)
        {
            // registrationEntry must not be null; unlike Update there is no check here.
            MeshEntry targetMesh;
            if (this.meshCollection.ContainsKey(registrationEntry.MeshId))
            {
                targetMesh = this.meshCollection[registrationEntry.MeshId];
            }
            else
            {
                PRSTracer.Tracer.WriteVerbose(
                    "[ReplicatedRegistrationStore.Store] mesh: {0} was not found, creating a new mesh...", 
                    registrationEntry.MeshId);
                targetMesh = new MeshEntry();

                try
                {
                    this.meshCollection.Add(registrationEntry.MeshId, targetMesh);
                }
                catch (TimeoutException e)
                {
                    // Nothing has been added when this is thrown; callers such as
                    // StoreRegistrationEntry then skip replication too.
                    PRSLogger.TimeoutAquiringWriteLock(e);

                    // rethrow because we can't do anything about it
                    throw;
                }
            }

            // ContainsRegistration can be true while the id lookup returns null; that case resets
            // the registration rather than adding a duplicate.
            if (targetMesh.ContainsRegistration(registrationEntry))
            {
                RegistrationEntry targetEntry = targetMesh.GetRegistrationById(registrationEntry.Id);

                if (targetEntry != null)
                {
                    PRSTracer.Tracer.WriteVerbose(
                        "[ReplicatedRegistrationStore.Store] Registration Entry: {0} already exists, updating...", 
                        registrationEntry.Id);
                    this.UpdateActualEntry(registrationEntry, targetEntry);
                }
                else
                {
                    // the registration either doesn't exist or was put into deleted state
                    // let the despatch service handle updating this registration entry
                    // to the in-valid state, just update the registration entry for this service
                    targetMesh.ResetRegistration(registrationEntry);
                }
            }
            else
            {
                targetMesh.AddRegistration(registrationEntry);
            }
        }

        /// <summary>
        /// Deletes the registration specified by the formal parameters.
        /// </summary>
        /// <remarks>Unlike <see cref="IRegistrationStore.DeleteRegistration(string,System.Guid)"/> this method only 
        /// removes the entry locally no replication occurs</remarks>
        /// <param name="meshId">The id of the mesh registration.</param>
        /// <param name="registrationId">The id of the service registration.</param>
        public void Delete(string meshId, Guid registrationId)
        {
            if (string.IsNullOrEmpty(meshId))
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Delete] meshId is empty, throw exception...");
                throw new ArgumentNullException("meshId");
            }

            if (registrationId == Guid.Empty)
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Delete] registrationId is empty, throw exception...");
                throw new ArgumentNullException("registrationId");
            }

            // An unknown mesh is ignored without error; DeleteRegistration still sends the delete
            // to the partners.
            if (!this.meshCollection.ContainsKey(meshId))
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Delete] Mesh: {0} not found, ignore refresh", meshId);
                return;
            }

            this.meshCollection[meshId].DeleteRegistration(registrationId);
        }

        /// <summary>
        /// Refreshes the registration specified by the formal parameters.
        /// </summary>
        /// <remarks>Unlike <see cref="IRegistrationStore.RefreshRegistration(string,System.Guid,System.DateTime)"/> this method only 
        /// refreshes the entry locally no replication occurs</remarks>
        /// <param name="meshId">The id of the mesh registration.</param>
        /// <param name="registrationId">The id of the service registration.</param>
        /// <param name="expires">The new expiration date of the registration.</param>
        public void Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            if (string.IsNullOrEmpty(meshId))
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Refresh] meshId is empty, throw exception...");
                throw new ArgumentNullException("meshId");
            }

            if (registrationId == Guid.Empty)
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Refresh] registrationId is empty, throw exception...");
                throw new ArgumentNullException("registrationId");
            }

            // An unknown mesh or id is ignored without error, and the expiry is left unchanged.
            if (!this.meshCollection.ContainsKey(meshId))
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Refresh] Mesh: {0} not found, ignore refresh", meshId);
                return;
            }

            MeshEntry mesh = this.meshCollection[meshId];
            RegistrationEntry serviceRegistration = mesh.GetRegistrationById(registrationId);

            if (serviceRegistration == null)
            {
                PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Refresh] Registration entry: {0} not found, ignore refresh", registrationId);
                return;
            }

            bool isDeleted;

            // The deleted check and the expiry write happen under one lock on the entry, the same
            // lock UpdateActualEntry takes, so the expiry of an entry seen as deleted is never
            // changed here. Tracing below runs outside the lock.
            lock (serviceRegistration)
            {
                isDeleted = serviceRegistration.IsDeleted;
                if (!isDeleted)
                {
                    serviceRegistration.Expires = expires;
                }
            }

            if (PRSTracer.Tracer.TraceVerbose)
            {
                if (isDeleted)
                {
                    PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Refresh] Registration entry: {0} has been deleted", serviceRegistration.Id);
                }
                else
                {
                    PRSTracer.Tracer.WriteVerbose("[ReplicatedRegistrationStore.Refresh] Refreshing registration entry: {0}", serviceRegistration.Id);
                    serviceRegistration.TraceVerbose();
                }
            }

        }

        /// <summary>
        /// Updates the entire registration entry for the registration entries sent to it
        /// not just its expiration date
        /// </summary>
        /// <remarks>Unlike <see cref="IRegistrationStore.UpdateRegistrationEntry"/> this method only 
        /// updates the entry locally no replication occurs</remarks>
        /// <param name="registrationEntry"><see cref="RegistrationEntry"/> new entry to update the 
        /// old entry with</param>
        private void UpdateActualEntry(RegistrationEntry registrationEntry, RegistrationEntry actualEntry)
        {
            if (registrationEntry == null)
            {
                throw new ArgumentNullException("registrationEntry");
            }

            if (actualEntry == null)
            {
                throw new ArgumentNullException("actualEntry");
            }

            // A deleted entry is swapped for the incoming one rather than edited. The mesh is
            // looked up by the incoming MeshId, so the caller must already have found actualEntry
            // in that mesh; both callers do.
            if (actualEntry.IsDeleted)
            {
                MeshEntry mesh = this.meshCollection[registrationEntry.MeshId];
                PRSTracer.Tracer.WriteVerbose(
                    "[ReplicatedRegistrationStore.Update] The registration with id: {0} was deleted, add new registration...", 
                    registrationEntry.Id);

                // remove the old registration entries
                mesh.RemoveRegistration(actualEntry);

                // add the updated registration entries or if 
                // they didn't exist they are added new.
                mesh.AddRegistration(registrationEntry);
            }
            else
            {
                lock (actualEntry)
                {
                    actualEntry.Expires = registrationEntry.Expires;
                }

                PRSTracer.Tracer.WriteVerbose(
                    "[ReplicatedRegistrationStore.Update] Updating registration entry: {0}", 
                    actualEntry.Id);
                actualEntry.TraceVerbose();
            }
        }

        #endregion

        #region By pass logic

        /// <summary>
        /// EndByPass starts at DateTime.MinValue, so a new endpoint is never bypassed. Example: a
        /// failure at 10:00 with the 15-minute default skips the endpoint until 10:15, after which
        /// the next call tries it again.
        /// </summary>
        private class ReplicationEndpointWithByPass
        {
            private DateTime EndByPass;
            public IRegistrationReplication Endpoint { get; set; }

            public void ByPassFor(TimeSpan bypassDuration)
            {
                // The stored end time and the compared current time are both in UTC.
                this.EndByPass = (SystemTime.Now + bypassDuration).ToUniversalTime();
            }

            public bool ByPass()
            {
                return SystemTime.Now.ToUniversalTime() < this.EndByPass;
            }
        }

        private static Func<ReplicationEndpointWithByPass, bool> NotBypassed()
        {
            return (endpoint) => !endpoint.ByPass();
        }

        #endregion
    }
}
