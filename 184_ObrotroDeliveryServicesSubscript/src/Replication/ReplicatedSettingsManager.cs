namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary;
    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service;

    /// <summary>
    /// ReplicatedSettingsManager manages the replicated settings between all of the servers in the farm
    /// </summary>
    [Localizable(false)]
    public class ReplicatedSettingsManager : ReplicatedPersistentDictionary<IReplicationChannel, string, SettingEntry>, ISyncReplicationService, IReplicatedSettingsManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicatedSettingsManager"/> class
        /// </summary>
        /// <param name="dictionarySettings">
        /// The settings.
        /// </param>
        public ReplicatedSettingsManager(
            PersistentDictionarySettings dictionarySettings)
            : base(dictionarySettings, "Subscriptions Synchronizer")
        {
        }

        /// <summary>
        /// Requests EntryInfo from the mesh node
        /// </summary>
        protected override void RequestEntryInfo()
        {
            // The request carries this node's id so this node can recognise and skip its own
            // broadcast coming back.
            this.MeshNode.RequestSyncSettingEntryInfo(this.SynchronisationId);
        }

        /// <summary>
        /// When a new entry is encountered in the cluster all servers are updated with the 
        /// new entry.
        /// </summary>
        /// <param name="key">The key for the entry.</param>
        /// <param name="settingEntry">The cached setting Entry from the cluster.</param>
        public void Update(string key, SettingEntry settingEntry)
        {
            // The authorisation check precedes the write so a refused peer cannot change the
            // dictionary.
            this.Demand();
            this.InternalUpdate(key, settingEntry);
        }

        /// <summary>
        /// Request the key and the version for each entries to determine 
        /// which entries need updating
        /// </summary>
        /// <param name="syncId">
        /// The Id of the peer requesting the operation
        /// </param>
        public void RequestSyncSettingEntryInfo(Guid syncId)
        {
            this.Demand();

            // The self request is only traced and not returned from, so this node still answers
            // its own request with its full key list.
            if (syncId == this.SynchronisationId)
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::RequestSyncSettingEntryInfo] Ignore request for Keys from self");
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::RequestSyncSettingEntryInfo] Respond to request for Keys...");
            if (this.IsMeshReady)
            {
                var keyInfoList = this.GetSyncSettingEntryInfo();
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::RequestSyncSettingEntryInfo] Returning {0} entries. Now requesting info for keys", keyInfoList.Count);
                this.MeshNode.SyncSettingEntryInfoResponse(this.SynchronisationId, keyInfoList);
            }
            else
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[RequestSyncSettingEntryInfo] Mesh node not ready");
            }
        }

        /// <summary>
        /// Receive the keyInfo from one peer, and if an entry requires synchronisation, 
        /// request the content for the entry
        /// </summary>
        /// <param name="syncId">
        /// The Id of the peer requesting the operation
        /// </param>
        /// <param name="keyInfo">
        /// The key Info.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "entries is checked for null but FXCop doesn't understand")]
        public void SyncSettingEntryInfoResponse(Guid syncId, List<SettingEntryInfo> keyInfo)
        {
            this.Demand();
            // Responses from this node itself are dropped, since a broadcast also reaches its
            // sender.
            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::SyncSettingEntryInfoResponse] Handle update of {0} keys for {1}", keyInfo == null ? "<null>" : keyInfo.Count.ToString(CultureInfo.InvariantCulture), syncId);
            if (keyInfo == null || keyInfo.Count == 0)
            {
                // This is not an error condition -  other peers may be populated
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::SyncSettingEntryInfoResponse] No keys requested requiring update...Synchronisation End");
                return;
            }

            if (this.IsMeshReady)
            {
                var updateKeys = this.GetUpdateKeys(keyInfo);
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::SyncSettingEntryInfoResponse] {0} entries require updating", updateKeys.Count);
                if (updateKeys.Count > 0)
                {
                    // Example: with a ChunkSize of 100 and 250 keys, three requests go out
                    // carrying 100, 100 and 50 keys, and only the last is marked final.
                    if (updateKeys.Count > this.ChunkSize)
                    {
                        this.ChunkContentRequest(updateKeys);
                    }
                    else
                    {
                        // A single request is always the final one in its set.
                        this.MeshNode.ContentRequest(this.SynchronisationId, updateKeys, true);
                    }
                }
                else
                {
                    // This is not an error condition -  other peers may be populated
                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::KeyInfoResponse] No keys found requiring update...Synchronisation End");
                }
            }
            else
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[KeyInfoResponse] Mesh node not ready");
            }
        }

        /// <summary>
        /// Handle a request from another peer to receive the content for a
        /// selective number of entries.
        /// </summary>
        /// <param name="syncId">The synchronisation ID.</param>
        /// <param name="keys">
        /// The keys.
        /// </param>
        /// <param name="finalRequest">
        /// Is this is final request in the set.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "replicationMessages is checked for null but FXCop doesn't understand")]
        public void ContentRequest(Guid syncId, List<string> keys, bool finalRequest)
        {
            this.Demand();

            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::ContentRequest] Handle Request for content for {0} keys from {1}", keys == null ? "<null>" : keys.Count.ToString(CultureInfo.InvariantCulture), syncId);
            if (keys == null || keys.Count == 0)
            {
                return;
            }

            if (this.IsMeshReady)
            {
                var replicationMessages = this.GetReplicationMessages(keys);
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::ContentRequest] Returning {0} updated entries", replicationMessages.Count);
                if (replicationMessages.Count > 0)
                {
                    // Nothing is sent when none of the requested keys exist locally, so the
                    // requester receives no final response in that case.
                    this.MeshNode.ContentResponse(this.SynchronisationId, replicationMessages, finalRequest);
                }
            }
            else
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::ContentRequest] Mesh node not ready");
            }
        }

        /// <summary>
        /// Receive the replication messages from another peer and update the local dictionary.
        /// </summary>
        /// <param name="syncId">The synchronisation ID.</param>
        /// <param name="entries">
        /// The replication messages.
        /// </param>
        /// <param name="finalResponse">
        /// Is this is final response in the set.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "entries is checked for null but FXCop doesn't understand")]
        public void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse)
        {
            this.Demand();

            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::ContentResponse] Handle Content update of {0} entries for {1}", entries == null ? "<unknown>" : entries.Count.ToString(CultureInfo.InvariantCulture), syncId);
            if (this.IsMeshReady)
            {
                if (entries != null && entries.Count > 0)
                {
                    this.UpdateReplicatedEntries(entries);
                }
            }
            else
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Synchronise::ContentResponse] Mesh node not ready");
            }
        }

        /// <summary>
        /// Adding never overwrites: an existing key is left unchanged and the call returns quietly.
        /// </summary>
        public void AddSettingData(string key, SettingInfo setting)
        {
            if (this.Entries.ContainsKey(key))
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteInformation("SubscriptionsSynchroniser: AddSettingData for server '{0}': already exists", key);
                return;
            }

            var entrySetting = setting.CreateDbSetting();

            this.UpdateSettingEntry(key, entrySetting);
            SubscriptionsSynchroniserTracer.Tracer.WriteInformation("SubscriptionsSynchroniser: AddSettingData for server '{0}'", key);
        }

        /// <summary>
        /// Updating an unknown key does nothing; AddSettingData must create it first.
        /// </summary>
        public void UpdateSettingData(string key, SettingInfo setting)
        {
            SettingEntry dbSetting;
            var hasExistingSetting = this.Entries.TryGetValue(key, out dbSetting);
            if (!hasExistingSetting)
            {
                return;
            }

            var updatedSetting = dbSetting.Update(setting);

            this.UpdateSettingEntry(key, updatedSetting);
        }

        public SettingInfo GetSettingData(string key)
        {
            SettingEntry dbSetting;
            var setting = this.Entries.TryGetValue(key, out dbSetting) ? dbSetting.FromDbSetting() : null;

            SubscriptionsSynchroniserTracer.Tracer.WriteInformation("SubscriptionsSynchroniser: GetSettingData for server '{0}'", key);
            return setting;
        }

        public List<SettingInfo> GetAllSettingData()
        {
            var cachedSettingInfo = this.Entries.Select(ent => ent.Value.FromDbSetting()).ToList();
 
            // The format has a placeholder but no argument is passed.
            SubscriptionsSynchroniserTracer.Tracer.WriteInformation("SubscriptionsSynchroniser: GetSettingData for all servers '{0}'");
            return cachedSettingInfo;
        }

        private void UpdateSettingEntry(string key, SettingEntry entry)
        {
            // With replication on, the write goes out over the mesh and comes back in through
            // Update, so the local copy changes only once the mesh delivers it.
            if (this.Settings.ReplicationSettings.Replicate)
            {
                // When replicated, update via the MeshNode to get the full replication update flow
                this.MeshNode.Update(key, entry);
            }
            else
            {
                // When not replicated, only update our local copy directly
                this.InternalUpdate(key, entry);
            }
        }

        private void InternalUpdate(string key, SettingEntry entry)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentOutOfRangeException("key");
            }

            SettingEntry existing;

            if (this.Entries.TryGetValue(key, out existing))
            {
                // Only a strictly higher sequence replaces the stored entry; an equal sequence is
                // treated as stale, so two different entries with the same number keep whichever
                // arrived first.
                if (existing.Sequence < entry.Sequence)
                {
                    this.Entries[key] = entry;
                    this.LastUpdate = SystemTime.Now;
                }
                else
                {
                    SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Update for: {0} is out-of-date and is ignored", key);
                }
            }
            else
            {
                // A key seen for the first time is accepted whatever its sequence.
                this.Entries.Add(key, entry);
                this.LastUpdate = SystemTime.Now;
            }
        }

        /// <summary>
        /// Gets all the keys in the dictionary without the content
        /// </summary>
        /// <returns>
        /// The list of key infos. The list will not be null
        /// </returns>
        private List<SettingEntryInfo> GetSyncSettingEntryInfo()
        {
            return new List<SettingEntryInfo>(this.Entries.Select(entry => new SettingEntryInfo { Key = entry.Key, Sequence = entry.Value.Sequence }));
        }

        /// <summary>
        /// Compare two sets of keys, and return the keys that that differ between the
        /// sets.
        /// </summary>
        /// <param name="keyInfos">
        /// The key infos to compare with the local sets
        /// </param>
        /// <returns>
        /// The key infos. The list will not be null
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "entries is checked for null but FXCop doesn't understand")]
        private List<string> GetUpdateKeys(ICollection<SettingEntryInfo> keyInfos)
        {
            var toBeUpdated = new List<string>();
            if (keyInfos == null || keyInfos.Count == 0)
            {
                return toBeUpdated;
            }

            foreach (var keyInfo in keyInfos)
            {
                if (this.Entries.ContainsKey(keyInfo.Key))
                {
                    SettingEntry entry = this.Entries[keyInfo.Key];
                    // A key is requested only when the peer's sequence is higher or the key is
                    // missing here, mirroring the acceptance rule in InternalUpdate.
                    if (entry.Sequence < keyInfo.Sequence)
                    {
                        toBeUpdated.Add(keyInfo.Key);
                    }
                }
                else
                {
                    toBeUpdated.Add(keyInfo.Key);
                }
            }

            return toBeUpdated;
        }

        /// <summary>
        /// If the number of entries to be updated is greater than the chunk size, break the entries into chunks
        /// </summary>
        /// <param name="toBeUpdated">
        /// The entries to be updated.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "toBeUpdated is checked for null but FXCop doesn't understand")]
        private void ChunkContentRequest(List<string> toBeUpdated)
        {
            if (toBeUpdated == null)
            {
                return;
            }

            var toBeUpdatedArray = toBeUpdated.ToArray();
            for (int i = 0; i < toBeUpdated.Count; i += this.ChunkSize)
            {
                var chunkedKeys = new List<string>(this.ChunkSize);
                for (int j = i; j < i + this.ChunkSize && j < toBeUpdatedArray.Length; j++)
                {
                    chunkedKeys.Add(toBeUpdatedArray[j]);
                }

                // The final flag is set on the chunk that reaches or passes the end of the list.
                bool finalRequest = i + this.ChunkSize >= toBeUpdated.Count;
                this.MeshNode.ContentRequest(this.SynchronisationId, chunkedKeys, finalRequest);
            }
        }

        /// <summary>
        /// Get the replication messages necessary to update out-of-date entries
        /// </summary>
        /// <param name="keys">
        /// The keys.
        /// </param>
        /// <returns>
        /// The replication messages. Will not be null.
        /// </returns>
        private List<ReplicationMessage> GetReplicationMessages(IEnumerable<string> keys)
        {
            return new List<ReplicationMessage>(
                keys
                .Where(key => this.Entries.ContainsKey(key))
                .Select(key => new ReplicationMessage { Key = key, Entry = this.Entries[key] }));
        }

        /// <summary>
        /// Update the replicated entries.
        /// </summary>
        /// <param name="replicationMessages">
        /// The replication Messages.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "replicationMessages is checked for null but FXCop doesn't understand")]
        private void UpdateReplicatedEntries(ICollection<ReplicationMessage> replicationMessages)
        {
            if (replicationMessages == null || replicationMessages.Count <= 0)
            {
                return;
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[UpdateReplicatedEntires] Starting to update {0} entires", replicationMessages.Count);
            // Messages with a null or empty key are skipped here because InternalUpdate would
            // throw on them.
            foreach (var replicationMessage in replicationMessages.Where(message => !string.IsNullOrEmpty(message.Key)))
            {
                // update existing entries if:
                //  they have a newer version (remote version is greater than localversion) 
                this.InternalUpdate(replicationMessage.Key, replicationMessage.Entry);
            }
        }
    }
}
