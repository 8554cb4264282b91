/*
 * Keeps subscription entries in a replicated dictionary keyed by a user-name/resource key, and
 * answers subscription queries and writes from those entries. Writes go through
 * UpdateSubscriptionEntry. That method hands the entry to the mesh node when replication is on, or
 * applies it locally through InternalUpdate when it is off. InternalUpdate accepts an entry only
 * when its Sequence is higher than the stored one. Deletion is soft: DeletedDate is set, and the
 * read methods filter with IsDeleted. Peers stay in step through a request, response,
 * content-request and content-response exchange, and each handler ignores messages that carry this
 * node's own SynchronisationId.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.SubscriptionsStore.Helpers;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service;
using Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication
{
    /// <summary>
    /// Subscription store that also acts as the replication service endpoint. Every local write
    /// bumps an entry's Sequence, and every replicated or local apply compares Sequence values, so
    /// a higher Sequence always wins regardless of timestamps.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ReplicatedSubscriptionManager : ReplicatedPersistentDictionary<IReplicationChannel,
        string, SubscriptionEntry>, IReplicationService, ISubscriptionsManager
    {
        /// <summary>
        /// Length argument passed to GenerateId when AddSubscription creates a brand-new
        /// subscription id.
        /// </summary>
        private const int SubscriptionRefSize = 32;
        /// <summary>
        /// Resolved once from the service locator in the constructor and used only for ids of newly
        /// created entries.
        /// </summary>
        private readonly IIdGenerator idGenerator;

        public ReplicatedSubscriptionManager(string storeName, PersistentDictionarySettings dictionarySettings)
            : base(dictionarySettings, storeName)
        {
            // StoreName must be set before ReportSubscriptionsCount runs, because the counter is
            // recorded under that name.
            StoreName = storeName;
            this.idGenerator = ServiceLocation.GetInstance<IIdGenerator>();

            // Records the starting count for the performance counter, taken from whatever entries
            // the base dictionary holds after construction.
            ReportSubscriptionsCount();
        }

        protected string StoreName { get; private set; }

        protected override void RequestEntryInfo()
        {
            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "ReplicatedSubscriptionManager: Make initial request for subscription info keys with sunchronisation id: '{0}'",
                SynchronisationId);
            // Starts a sync round. Peers answer through RequestSubscriptionEntryInfo, which leads
            // to SubscriptionEntryInfoResponse on this node.
            MeshNode.RequestSubscriptionEntryInfo(SynchronisationId);
        }

        public bool Enabled
        {
            get { return true; }
        }

        public void SaveChanges()
        {
        }

        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            // The key prefix is derived from the user name alone, so a prefix match picks up every
            // resource key belonging to that user.
            string startsWith = SubscriptionEntryExtensions.GetKeyPrefix(userName);
            // A full scan of all entries. Tombstoned entries match the prefix but are dropped by
            // the IsDeleted filter.
            List<SubscriptionInfo> ret =
                Entries.Where(entry => entry.Key.StartsWith(startsWith) && !entry.Value.IsDeleted()).Select(
                    entry => entry.Value.FromDbSubscription()).ToList();
            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "ReplicatedSubscriptionManager: GetSubscriptions for '{0}' : {1}", userName, ret.Count);
            return ret;
        }

        public int GetSubscriptionsCount()
        {
            // Counts every stored key, including entries that are only marked deleted, so this
            // figure and the performance counter can exceed the number GetSubscriptions returns.
            var count = Entries.Keys.Count;
            return count;
        }

        public Stream GetAllSubscriptionsKeys()
        {
            var memStream = new MemoryStream();
            // With no keys, an empty stream at position 0 is returned and no writer is created.
            if (Entries.Keys.Count == 0)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[GetAllSubscriptionKeys] No keys returning empty stream");
                return memStream;
            }

            // Keys are copied into a list first, so the count logged and the lines written come
            // from the same snapshot.
            List<string> subscriptionEntryKeys = Entries.Keys.Select(k => k).ToList();

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    string.Format("[GetAllSubscriptionKeys] {0} keys to write to stream", subscriptionEntryKeys.Count));

            // The writer is flushed but not disposed, because disposing a StreamWriter would also
            // close memStream before the caller reads it.
            var writer = new StreamWriter(memStream);
            foreach (var key in subscriptionEntryKeys)
            {
                // Each key is written on its own line. Keys of deleted entries are included, since
                // Entries.Keys is not filtered.
                writer.WriteLine(key);
            }
            writer.Flush();
            // The stream is rewound so the caller reads from the first key rather than from the
            // end.
            memStream.Position = 0;

            return memStream;
        }

        /// <summary>
        /// Gets all subscription keys updated since the supplied date, for use 
        /// in the batch sync api
        /// </summary>
        /// <param name="lastUpdated">The date since which to sync.</param>
        /// <returns>A stream of subscription keys as strings, for batch export.</returns>
        public virtual Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated)
        {
            var memStream = new MemoryStream();
            // Uses a strict greater-than comparison: an entry whose UpdatedDate equals lastUpdated
            // is not exported. Deleted entries are included, because MarkSubscriptionsDeleted also
            // moves UpdatedDate forward.
            List<string> subscriptionEntryKeys = Entries
                .Where(entry => entry.Value.UpdatedDate > lastUpdated)
                .Select(k => k.Key)
                .ToList();
            
            // When nothing qualifies, an empty stream is returned and no writer is created.
            if (subscriptionEntryKeys.Count == 0)
            {
                return memStream;
            }

            var writer = new StreamWriter(memStream);
            foreach (var key in subscriptionEntryKeys)
            {
                writer.WriteLine(key);
            }
            writer.Flush();
            memStream.Position = 0;

            return memStream;
        }

        /// <summary>
        /// Gets subscriptions by a stream of subscription keys, useful for batch sync
        /// </summary>
        public virtual List<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IEnumerable<string> subscriptionKeys)
        {
            // The ordinal HashSet removes duplicate keys, so each subscription appears at most
            // once in the result even if the input repeats a key.
            HashSet<string> lookup = new HashSet<string>(subscriptionKeys, StringComparer.Ordinal);
            List<SubscriptionInfoWithUserName> result =
                new List<SubscriptionInfoWithUserName>(lookup.Count);

            foreach (string embeddedSubscriptionKey in lookup)
            {
                SubscriptionEntry subscriptionEntry;
                if (Entries.TryGetValue(embeddedSubscriptionKey, out subscriptionEntry)
                    && !subscriptionEntry.IsDeleted())
                {
                    // The user name is recovered from the key itself, and the stored UpdatedDate
                    // is carried along so that a receiver's AddOrUpdateSubscription can compare
                    // timestamps.
                    result.Add(new SubscriptionInfoWithUserName(
                            subscriptionEntry.FromDbSubscription(),
                            SubscriptionEntryExtensions.GetUserNameFromKey(embeddedSubscriptionKey),
                            subscriptionEntry.UpdatedDate));
                }
            }

            return result;
        }

        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // Ids are matched against each entry's SubscriptionId with ordinal comparison. This is
            // a scan over every entry, not a key lookup.
            var lookup = new HashSet<string>(subscriptionIds, StringComparer.Ordinal);

            return Entries
                .Where(entry => lookup.Contains(entry.Value.SubscriptionId) && !entry.Value.IsDeleted())
                .Select(entry => entry.Value.FromDbSubscription()).ToList();
        }

        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            string embeddedSubscriptionKey = SubscriptionEntryExtensions.GetKey(userName, resourceId);
            SubscriptionEntry subscriptionEntry;
            SubscriptionInfo subscriptionInfo = null;
            // A missing entry and a soft-deleted entry both produce null.
            if (Entries.TryGetValue(embeddedSubscriptionKey, out subscriptionEntry) && !subscriptionEntry.IsDeleted())
                subscriptionInfo = subscriptionEntry.FromDbSubscription();
            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "ReplicatedSubscriptionManager: GetSubscription for user '{0}' resource id '{1}' gets subscription id: {2}", userName, resourceId,
                subscriptionInfo != null ? subscriptionInfo.SubscriptionId : "<NONE>");
            return subscriptionInfo;
        }

        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            string embeddedSubscriptionKey = SubscriptionEntryExtensions.GetKey(userName, resourceId);
            SubscriptionEntry subscriptionEntry;
            bool found = Entries.TryGetValue(embeddedSubscriptionKey, out subscriptionEntry);

            // A live entry blocks the add and null is returned. A deleted entry falls through and
            // is revived.
            if (found && !subscriptionEntry.IsDeleted())
            {
                SubscriptionsStoreTracer.Tracer.WriteInformation(
                    "Subscription Store: AddSubscription for user '{0}' resource id '{1}' : already exists", userName, resourceId);
                return null;
            }

            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "Subscription Store: AddSubscription for user '{0}' resource id '{1}', status {2}",
                userName, resourceId, status);

            // When a tombstone is revived, its existing SubscriptionId is kept. Sequence is bumped
            // so that InternalUpdate and peers treat the revived entry as newer than the deleted
            // one.
            if (found)
            {
                subscriptionEntry.Sequence += 1;
                subscriptionEntry.Status = status;
                subscriptionEntry.Properties = properties.ToDbProperties();
                subscriptionEntry.UpdatedDate = DateTime.UtcNow;
                // Clearing DeletedDate is what makes IsDeleted false again for the revived entry.
                subscriptionEntry.DeletedDate = null;
            }
            else
            {
                // A new entry gets a freshly generated id. Its Sequence and UpdatedDate come from
                // CreateDbSubscription.
                subscriptionEntry = SubscriptionEntryExtensions.CreateDbSubscription(resourceId,
                    idGenerator.GenerateId(SubscriptionRefSize), status, properties);
            }

            // Goes through the replicate-or-apply-locally switch instead of writing Entries
            // directly.
            UpdateSubscriptionEntry(embeddedSubscriptionKey, subscriptionEntry);
            return subscriptionEntry.FromDbSubscription();
        }

        /// <summary>
        /// Creates the subscription, or updates it unless the stored entry was updated more recently
        /// than the supplied one.
        /// </summary>
        /// <param name="sub">The subscription to be updated or created.</param>
        public virtual void AddOrUpdateSubscription(SubscriptionInfoWithUserName sub)
        {
            // Used by batch sync. Unlike AddSubscription, this method also overwrites live entries
            // and takes the SubscriptionId from the input.
            string embeddedSubscriptionKey = SubscriptionEntryExtensions.GetKey(sub.UserName, sub.ResourceId);
            SubscriptionEntry subscriptionEntry;
            if (Entries.TryGetValue(embeddedSubscriptionKey, out subscriptionEntry))
            {
                // Only do something if the updated timestamp is more recent
                if (sub.UpdatedDate.HasValue
                    && sub.UpdatedDate < subscriptionEntry.UpdatedDate)
                {
                    // NOOP
                    return;
                }

                // Sequence is bumped so the overwrite outranks the stored copy under the Sequence
                // comparison used in InternalUpdate and in peer sync.
                subscriptionEntry.Sequence += 1;
                subscriptionEntry.Status = sub.Status;
                subscriptionEntry.Properties = sub.Properties.ToDbProperties();
                subscriptionEntry.ResourceId = sub.ResourceId;
                subscriptionEntry.Status = sub.Status;
                subscriptionEntry.SubscriptionId = sub.SubscriptionId;
                // Any tombstone is cleared, so a batch import can bring a deleted subscription
                // back.
                subscriptionEntry.DeletedDate = null;
                // The incoming timestamp is kept when present, so the source's UpdatedDate
                // survives the import. Otherwise the current UTC time is used.
                subscriptionEntry.UpdatedDate = sub.UpdatedDate ?? DateTime.UtcNow;
            }
            else
            {
                subscriptionEntry = SubscriptionEntryExtensions.CreateDbSubscription(sub.ResourceId,
                    sub.SubscriptionId, sub.Status, sub.Properties);
                // Overrides whatever UpdatedDate CreateDbSubscription set, using the same rule as
                // the update branch.
                subscriptionEntry.UpdatedDate = sub.UpdatedDate != null ? sub.UpdatedDate : DateTime.UtcNow;
            }

            UpdateSubscriptionEntry(embeddedSubscriptionKey, subscriptionEntry);

            this.LastUpdate = SystemTime.Now;
        }

        public void AddSubscriptions(IEnumerable<SubscriptionInfoWithUserName> subscriptions)
        {
            foreach (var sub in subscriptions)
            {
                // Each subscription is applied on its own through the timestamp check. There is no
                // batching, so an exception partway through leaves the earlier ones applied.
                this.AddOrUpdateSubscription(sub);
            }
        }

        /// <summary>
        /// Takes full stored keys, such as those from the key streams, rather than user and
        /// resource pairs.
        /// </summary>
        public void MarkSubscriptionsDeleted(IList<string> subscriptionsKeys)
        {
            // Mark subscriptions as deleted
            foreach (var key in subscriptionsKeys)
            {
                SubscriptionEntry subscriptionEntry;
                if (Entries.TryGetValue(key, out subscriptionEntry))
                {
                    // This is a soft delete. The entry stays in Entries with DeletedDate set.
                    // UpdatedDate moves forward so the time-based export picks it up, and Sequence
                    // rises so peers accept the tombstone.
                    subscriptionEntry.DeletedDate = DateTime.UtcNow;
                    subscriptionEntry.UpdatedDate = DateTime.UtcNow;
                    subscriptionEntry.Sequence += 1;
                    UpdateSubscriptionEntry(key, subscriptionEntry);
                }
                else
                {
                    // Unknown keys are only logged. The loop goes on with the remaining keys.
                    SubscriptionsStoreTracer.Tracer.WriteWarning(
                        "ReplicatedSubscriptionManager: Could not mark subscription '{0}' as deleted.", 
                        key);
                }
            }
        }

        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            // Always throws. In this class, subscriptions are removed by MarkSubscriptionsDeleted.
            throw new NotSupportedException();
        }

        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            string embeddedSubscriptionKey = SubscriptionEntryExtensions.GetKey(userName, resourceId);
            SubscriptionEntry subscriptionEntry;
            bool found = Entries.TryGetValue(embeddedSubscriptionKey, out subscriptionEntry);

            // Deleted entries report NotFound, the same as absent ones.
            if (!found || subscriptionEntry.IsDeleted())
            {
                return OperationResult.NotFound;
            }

            // The entry returned by Update is passed on as the new value, so it passes the
            // Sequence check in InternalUpdate only if its Sequence is higher than the stored one.
            UpdateSubscriptionEntry(embeddedSubscriptionKey, subscriptionEntry.Update(updateData));
            return OperationResult.Success;
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            // A linear scan that stops at the first entry with this SubscriptionId. It does not
            // check IsDeleted, so a tombstoned entry with a matching id is still updated.
            var found = Entries.Where(entry => entry.Value.SubscriptionId.Equals(subscriptionId, StringComparison.Ordinal)).Take(1).ToList();

            if (found.Count == 0)
            {
                return OperationResult.NotFound;
            }
            
            var subscriptionKeyEntry = found.First();
            UpdateSubscriptionEntry(subscriptionKeyEntry.Key, subscriptionKeyEntry.Value.Update(updateData));
            return OperationResult.Success;
        }

        public void Update(string key, SubscriptionEntry entry)
        {
            // Demand is called first, as in each mesh-facing handler in this class.
            Demand();

            // An entry pushed from the mesh is applied directly, without going through
            // UpdateSubscriptionEntry again, and is subject to the Sequence check.
            InternalUpdate(key, entry);
        }

        public void RequestSubscriptionEntryInfo(Guid syncId)
        {
            Demand();

            // If we are the requestor 
            if (syncId == this.SynchronisationId)
            {
                // The mesh can return this node's own request, and answering it would mean syncing
                // with itself.
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::RequestSubscriptionEntryInfo] Ignoring request for Keys from {0}", syncId);
                return;
            }            

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::RequestSubscriptionEntryInfo] Respond to request for Keys from {0}...", syncId);
            if (IsMeshReady)
            {
                // Apply to all entries 
                var subscriptionEntryInfo = this.GetSubscriptionEntryInfo();
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::RequestSubscriptionEntryInfo] Returning {0} entries. Now requesting info for keys",
                    subscriptionEntryInfo.Count);
                
                // Lists longer than ChunkSize are sent as several responses of at most ChunkSize
                // items each.
                if (subscriptionEntryInfo.Count > ChunkSize)
                {
                    ChunkSubscriptionEntryInfoResponse(subscriptionEntryInfo);
                }
                else
                {
                    // The reply carries this node's SynchronisationId, so the requester sees it as
                    // coming from another node.
                    MeshNode.SubscriptionEntryInfoResponse(SynchronisationId, subscriptionEntryInfo);
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[RequestSubscriptionEntryInfo] Mesh node not ready");
            }
        }

        public void SubscriptionEntryInfoResponse(Guid syncId, List<SubscriptionEntryInfo> keyInfo)
        {
            Demand();

            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::SubscriptionEntryInfoResponse] Handle update of {0} keys for {1}", 
                keyInfo == null ? "<null>" : keyInfo.Count.ToString(CultureInfo.InvariantCulture),
                syncId);

            // A null or empty list ends the exchange here, and no content request is sent.
            if (keyInfo == null || keyInfo.Count == 0)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::SubscriptionEntryInfoResponse] No keys requested requiring update...");
                return;
            }

            if (IsMeshReady)
            {
                // Keeps only the keys this node lacks or holds at a lower Sequence.
                var keysToBeUpdated = this.GetUpdateKeys(keyInfo);
                SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    "[Synchronise::SubscriptionEntryInfoResponse] {0} entries require updating",
                    keysToBeUpdated.Count);

                if (keysToBeUpdated.Count > 0)
                {
                    // Large requests are split into chunks, and only the last chunk is flagged
                    // final. A request that fits in one chunk is always sent with final set to
                    // true.
                    if (keysToBeUpdated.Count > this.ChunkSize)
                    {
                        ChunkContentRequest(keysToBeUpdated);
                    }
                    else
                    {
                        MeshNode.ContentRequest(SynchronisationId, keysToBeUpdated, true);
                    }
                }
                else
                {
                    SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::KeyInfoResponse] No keys found requiring update...");
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[KeyInfoResponse] Mesh node not ready");
            }
        }

        public void ContentRequest(Guid syncId, List<string> keys, bool finalRequest)
        {
            Demand();

            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::ContentRequest] Handle Request for content for {0} keys from {1}", 
                keys == null ? "<null>" : keys.Count.ToString(CultureInfo.InvariantCulture),
                syncId);

            // A null or empty key list gets no reply at all.
            if (keys == null || keys.Count == 0)
            {
                return;
            }

            if (IsMeshReady)
            {
                // Generate entries for all keys requested
                var messages = this.GetReplicationMessages(keys);
                SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    "[Synchronise::ContentRequest] Returning {0} updated entries", messages.Count);

                // When none of the requested keys exist here, no response is sent.
                if (messages.Count > 0)
                {
                    // The final flag from the request is passed back unchanged, so the requester
                    // can tell which response closes its last chunk.
                    MeshNode.ContentResponse(SynchronisationId, messages, finalRequest);
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::ContentRequest] Mesh node not ready");
            }
        }

        public void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse)
        {
            Demand();

            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::ContentResponse] Handle Content update of {0} entries from {1}",
                entries == null ? "<unknown>" : entries.Count.ToString(CultureInfo.InvariantCulture),
                syncId);
            
            if (IsMeshReady)
            {
                // Each received entry goes through InternalUpdate, so stale entries are ignored
                // rather than overwriting newer local data.
                UpdateReplicatedEntries(entries);
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::ContentResponse] Mesh node not ready");
            }
        }

        #region Private Methods
        private void UpdateSubscriptionEntry(string key, SubscriptionEntry entry)
        {
            // With replication on, the write is handed to the mesh node and not applied here. With
            // it off, it is applied immediately.
            if (this.Settings.ReplicationSettings.Replicate)
            {
                this.MeshNode.Update(key, entry);
            }
            else
            {
                InternalUpdate(key, entry);
            }
        }

        private void InternalUpdate(string key, SubscriptionEntry entry)
        {
            if (string.IsNullOrEmpty(key))
            {
                // A null or empty key is rejected with ArgumentOutOfRangeException. Batch callers
                // such as UpdateReplicatedEntries filter such keys out first.
                throw new ArgumentOutOfRangeException("key");
            }

            SubscriptionEntry existingEntry;
            if (Entries.TryGetValue(key, out existingEntry))
            {
                // Only a strictly higher Sequence replaces the stored entry. For example, stored 4
                // and incoming 5 is applied, while stored 5 and incoming 5, or incoming 3, is
                // ignored with a warning.
                if (existingEntry.Sequence < entry.Sequence)
                {
                    SubscriptionsStoreTracer.Tracer.WriteInformation(
                        "Subscription Store: Updating Subscription with key {0} for resource id '{1}', subscription id {2} and status: {3}",
                        key, entry.ResourceId, entry.SubscriptionId, entry.Status);

                    Entries[key] = entry;
                    // LastUpdate moves only when an entry is actually stored, never for an ignored
                    // stale update.
                    this.LastUpdate = SystemTime.Now;
                }
                else
                {
                    SubscriptionsStoreTracer.Tracer.WriteWarning("Update for: {0} is out-of-date and is ignored", key);
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteInformation(
                    "Subscription Store: Adding Subscription with key {0} for resource id '{1}', subscription id {2} and status: {3}",
                    key, entry.ResourceId, entry.SubscriptionId, entry.Status);

                // An unknown key is always added, whatever its Sequence.
                Entries.Add(key, entry);
                this.LastUpdate = SystemTime.Now;
            }

            // Update perf counters
            this.ReportSubscriptionsCount();
        }

        private void ReportSubscriptionsCount()
        {
            SubscriptionsCounter.RecordSubscriptionCount(StoreName, GetSubscriptionsCount());
        }

        private List<SubscriptionEntryInfo> GetSubscriptionEntryInfo()
        {
            // Snapshots only keys and sequences, so the request response does not carry entry
            // contents.
            return new List<SubscriptionEntryInfo>(Entries.Select((entry) => new SubscriptionEntryInfo
                                                                                     {
                                                                                         Key = entry.Key,
                                                                                         Sequence = entry.Value.Sequence
                                                                                     }));
        }

        private List<string> GetUpdateKeys(ICollection<SubscriptionEntryInfo> keyInfos)
        {
            var result = new List<string>();

            // Null or empty input gives an empty list, which the caller treats as nothing to
            // update.
            if (keyInfos == null || keyInfos.Count == 0)
            {
                return result;
            }

            foreach (var entryInfo in keyInfos)
            {
                if (Entries.ContainsKey(entryInfo.Key))
                {
                    var entry = Entries[entryInfo.Key];
                    // A key is requested when the remote Sequence is strictly higher. For example,
                    // local 3 and remote 5 is requested, while local 5 and remote 5 is not.
                    if (entry.Sequence < entryInfo.Sequence)
                    {
                        result.Add(entryInfo.Key);
                    }
                }
                else
                {
                    // Keys unknown locally are always requested, whatever their Sequence.
                    result.Add(entryInfo.Key);
                }
            }
            return result;
        }

        private void ChunkSubscriptionEntryInfoResponse(List<SubscriptionEntryInfo> keyInfos)
        {
            if (keyInfos == null || keyInfos.Count == 0)
            {
                return;
            }

            // Steps through the list ChunkSize items at a time. For example, with ChunkSize 100
            // and 250 items, three responses are sent, covering items 0 to 99, 100 to 199 and 200
            // to 249.
            for (var i = 0; i < keyInfos.Count; i += ChunkSize)
            {
                var chunk = new List<SubscriptionEntryInfo>(ChunkSize);
                // The second bound stops the last chunk at the end of the list, so it may be
                // shorter than ChunkSize.
                for (var j = i; j < (i + ChunkSize) && j < keyInfos.Count; j++)
                {
                    chunk.Add(keyInfos[j]);
                }

                MeshNode.SubscriptionEntryInfoResponse(SynchronisationId, chunk);
            }
        }

        private void ChunkContentRequest(List<string> toBeUpdated)
        {
            if (toBeUpdated == null)
            {
                return;
            }

            // Chunks are taken from an array copy, while the outer loop bound still uses the
            // list's Count.
            var keys = toBeUpdated.ToArray();
            for (var i = 0; i < toBeUpdated.Count; i += ChunkSize)
            {
                var chunk = new List<string>(ChunkSize);
                int j;
                // j is declared outside the loop so its end value can decide whether this chunk
                // reaches the end of the list.
                for (j = i; j < (i + ChunkSize) && j < keys.Length; j++)
                {
                    chunk.Add(keys[j]);
                }

                // The chunk is final when it ends at the last key. For example, with 250 keys and
                // ChunkSize 100, j ends at 100, 200 and 250, giving false, false and true.
                var final = j >= toBeUpdated.Count;
                MeshNode.ContentRequest(SynchronisationId, chunk, final);
            }
        }

        private List<ReplicationMessage> GetReplicationMessages(IEnumerable<string> keys)
        {
            return new List<ReplicationMessage>
                (keys.Where(key => Entries.ContainsKey(key))
                         .Select(key => new ReplicationMessage { Key = key, Entry = Entries[key] })
                         );
        }

        private void UpdateReplicatedEntries(ICollection<ReplicationMessage> replicationMessages)
        {
            // A null or empty batch returns early, before the verbose log.
            if (replicationMessages.IsNullOrEmpty())
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[UpdateReplicatedEntires] Starting to update {0} entries",
                replicationMessages.Count);

            // Messages with empty keys are skipped so that the ArgumentOutOfRangeException in
            // InternalUpdate does not stop the rest of the batch.
            foreach (var replicationMessage in replicationMessages.Where(message => !string.IsNullOrEmpty(message.Key)))
            {
                InternalUpdate(replicationMessage.Key, replicationMessage.Entry);
            }
        }
        #endregion
    }
}
