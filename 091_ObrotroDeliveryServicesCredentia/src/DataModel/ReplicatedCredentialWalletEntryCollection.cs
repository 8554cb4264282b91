/*
 * Lets wallet nodes compare and exchange entries with one another. The types chain together:
 * GetKeyInfo gives key summaries, GetUpdateKeys turns a peer's summaries into the keys this node
 * lacks, GetReplicationMessages builds messages for requested keys, and UpdateReplicatedEntries
 * and UpdateDelete apply what arrives. All of them share the base class's Dictionary and
 * ReaderWriterLock. Readers take a plain read lock with no timeout. Writers take an upgradeable
 * read lock and then a write lock, each with a configured timeout, and log and throw
 * TimeoutException if either wait runs out.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.CredentialWallet.Helpers;
    using Obrotro.DeliveryServices.CredentialWallet.Properties;

    /// <summary>
    /// Credential Wallet Entry Collection for Replication
    /// </summary>
    internal class ReplicatedCredentialWalletEntryCollection : CredentialWalletEntryCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicatedCredentialWalletEntryCollection"/> class.
        /// </summary>
        /// <param name="addWriteLockTimeout">
        /// The timeout to aquire an write-lock for adding entries
        /// </param>
        /// <param name="addUpgradeableLockTimeout">
        /// The timeout to aquire an upgradeable read-lock for adding entries
        /// </param>
        /// <param name="purgeWriteLockTimeout">
        /// The timeout to aquire an write-lock for purging entries
        /// </param>
        /// <param name="purgeUpgradeableLockTimeout">
        /// The timeout to aquire an upgradeable read-lock for purging entries
        /// </param>
        internal ReplicatedCredentialWalletEntryCollection(
            TimeSpan addWriteLockTimeout, TimeSpan addUpgradeableLockTimeout, 
            TimeSpan purgeWriteLockTimeout, TimeSpan purgeUpgradeableLockTimeout)
            :
                base(addWriteLockTimeout, addUpgradeableLockTimeout, purgeWriteLockTimeout, purgeUpgradeableLockTimeout)
        {
        }

        /// <summary>
        /// Gets the key info
        /// </summary>
        /// <returns>
        /// The List of key info
        /// </returns>
        internal List<KeyInfo> GetKeyInfo()
        {
            // Waits without a timeout, unlike the writing methods, which give up after their
            // configured timeouts.
            ReaderWriterLock.EnterReadLock();
            try
            {
                // Capacity is the full key count, but expired entries are skipped below, so the
                // list can hold fewer items.
                List<KeyInfo> result = new List<KeyInfo>(Dictionary.Keys.Count);
                if (Dictionary.Keys.Count > 0)
                {
                    foreach (DataContainer.SecureEntryIndex key in this.Dictionary.Keys)
                    {
                        // Expired entries are left out, while deleted entries that have not
                        // expired are included with their Deleted flag set, so a peer can learn of
                        // deletions.
                        if (!this.Dictionary[key].Expired)
                        {
                            result.Add(new KeyInfo { Key = key.InnerIndex, Deleted = this.Dictionary[key].Deleted });
                        }
                    }
                }

                return result;
            }
            finally
            {
                ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Update the deleted flag on the entry specified by the key info 
        /// </summary>
        /// <param name="keyInfos">
        /// The key info
        /// </param>
        internal void UpdateDelete(ICollection<KeyInfo> keyInfos)
        {
            // A null or empty input returns before any lock is taken.
            if (null == keyInfos || keyInfos.Count <= 0)
            {
                return;
            }

            // Uses the purge timeouts. The upgradeable lock stays held after the write lock is
            // released, so the entry count below is read before another writer can enter.
            if (!this.ReaderWriterLock.TryEnterUpgradeableReadLock(this.PurgeUpgradeableLockTimeout))
            {
                WalletLogger.TimeoutAquiringUpgradeableLock("UpdateDelete");
                throw new TimeoutException(string.Format(Resources.TimeoutAquiringUpgradeableLockFormat, "UpdateDelete"));
            }

            try
            {
                if (!this.ReaderWriterLock.TryEnterWriteLock(this.PurgeWriteLockTimeout))
                {
                    WalletLogger.TimeoutAquiringWriteLock("UpdateDelete");
                    // Thrown inside the outer try, so the finally still releases the upgradeable
                    // lock.
                    throw new TimeoutException(string.Format(Resources.TimeoutAquiringWriteLockFormat, "UpdateDelete"));
                }

                try
                {
                    foreach (KeyInfo key in keyInfos)
                    {
                        DataContainer.SecureEntryIndex innerKey = new DataContainer.SecureEntryIndex(key.Key);
                        // Deletion only moves one way. For example, {Key=A, Deleted=true} with A
                        // live here calls Delete on A, while {Key=B, Deleted=false} does nothing.
                        // Keys unknown here are ignored, and a Deleted flag is never cleared.
                        if (key.Deleted && this.Dictionary.ContainsKey(innerKey) && !this.Dictionary[innerKey].Deleted)
                        {
                            this.Dictionary[innerKey].Delete();
                        }
                    }
                }
                finally
                {
                    ReaderWriterLock.ExitWriteLock();
                }

                // Metrics is optional. The count is reported after the write lock is released but
                // while the upgradeable lock is still held.
                if (null != this.Metrics)
                {
                    TraceHelper.Tracer.WriteVerbose("[UpdateDelete] Reporting entry count as {0}", this.Count);
                    this.Metrics.ReportEntryCount(this.Count);
                }
            }
            finally
            {
                ReaderWriterLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Get the keys that need to be updated from the collection
        /// </summary>
        /// <param name="keyInfos">
        /// The keys to check
        /// </param>
        /// <returns>
        /// A List of keys that need updating 
        /// </returns>
        internal List<byte[]> GetUpdateKeys(ICollection<KeyInfo> keyInfos)
        {
            // Returns an empty list rather than null, so callers can pass the result on without
            // checking.
            List<byte[]> result = new List<byte[]>();
            if (null == keyInfos || keyInfos.Count <= 0)
            {
                return result;
            }

            ReaderWriterLock.EnterReadLock();
            try
            {
                foreach (KeyInfo info in keyInfos)
                {
                    DataContainer.SecureEntryIndex innerKey = new DataContainer.SecureEntryIndex(info.Key);
                    // A key is requested when it is absent here, or when the peer has it live but
                    // it is deleted here. For example, if the peer sends A not deleted and A is
                    // deleted locally, A is returned; if the peer sends A deleted and A is live
                    // locally, A is not returned, because UpdateDelete covers that case.
                    if (!this.Dictionary.ContainsKey(innerKey))
                    {
                        result.Add(info.Key);
                    }
                    else if (!info.Deleted && this.Dictionary[innerKey].Deleted)
                    {
                        result.Add(info.Key);
                    }
                }
            }
            finally
            {
                ReaderWriterLock.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// Gets the requested replication messages
        /// </summary>
        /// <param name="innerKeys">
        /// The inner keys.
        /// </param>
        /// <returns>
        /// List of replication messages.
        /// </returns>
        internal List<ReplicationMessage> GetReplicationMessages(ICollection<byte[]> innerKeys)
        {
            List<ReplicationMessage> result = new List<ReplicationMessage>();

            if (null == innerKeys || innerKeys.Count <= 0)
            {
                return result;
            }

            this.ReaderWriterLock.EnterReadLock();
            try
            {
                // Keys not found are skipped silently, so the result can be shorter than the
                // request. There is no Expired check here, unlike GetKeyInfo.
                foreach (byte[] innerKey in innerKeys)
                {
                    DataContainer.SecureEntryIndex indexKey = new DataContainer.SecureEntryIndex(innerKey);
                    if (this.Dictionary.ContainsKey(indexKey))
                    {
                        ICredentialWalletEntry entry = this.Dictionary[indexKey];
                        // The password is read in its encrypted form through GetEncryptedPassword.
                        // Index is the caller's own array for this key.
                        result.Add(
                            new ReplicationMessage
                                {
                                    CredentialEntry = 
                                        new Credentials
                                            {
                                                EncryptedPassword = entry.GetEncryptedPassword(), 
                                                Expires = entry.Expires, 
                                                Index = innerKey
                                            }, 
                                    Deleted = entry.Deleted
                                });
                    }
                }
            }
            finally
            {
                ReaderWriterLock.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// Updates the replicated entries
        /// </summary>
        /// <param name="replicationMessages">List of replication messages received from other nodes</param>
        internal void UpdateReplicatedEntries(ICollection<ReplicationMessage> replicationMessages)
        {
            var tracer = TraceHelper.Tracer;
            if (null == replicationMessages || replicationMessages.Count <= 0)
            {
                return;
            }

            tracer.WriteVerbose("[UpdateReplicatedEntries] Starting to update {0} entires", replicationMessages.Count);
            // Uses the add timeouts, not the purge timeouts used by UpdateDelete.
            if (!this.ReaderWriterLock.TryEnterUpgradeableReadLock(this.AddUpgradeableLockTimeout))
            {
                WalletLogger.TimeoutAquiringUpgradeableLock("UpdateReplicatedEntries");
                throw new TimeoutException(string.Format(Resources.TimeoutAquiringUpgradeableLockFormat, "UpdateReplicatedEntries"));
            }

            try
            {
                if (!this.ReaderWriterLock.TryEnterWriteLock(this.AddWriteLockTimeout))
                {
                    WalletLogger.TimeoutAquiringWriteLock("UpdateReplicatedEntries");
                    throw new TimeoutException(string.Format(Resources.TimeoutAquiringWriteLockFormat, "UpdateReplicatedEntries"));
                }

                try
                {
                    foreach (ReplicationMessage message in replicationMessages)
                    {
                        var index = new DataContainer.SecureEntryIndex(message.CredentialEntry.Index);
                        // A deleted message marks an existing live entry deleted. An index unknown
                        // here is not added as a deleted entry.
                        if (message.Deleted)
                        {
                            if (this.Dictionary.ContainsKey(index) && !this.Dictionary[index].Deleted)
                            {
                                tracer.WriteVerbose("[UpdateReplicatedEntries] Delete: {0}", BitConverter.ToString(index.InnerIndex));
                                this.Dictionary[index].Delete();
                            }
                        }
                        else if (!this.Dictionary.ContainsKey(index))
                        {
                            tracer.WriteVerbose("[UpdateReplicatedEntries] Adding: {0}", BitConverter.ToString(index.InnerIndex));
                            // The new entry takes its expiry from the message. The password is
                            // stored as the encrypted value received.
                            CredentialWalletEntry entry = new CredentialWalletEntry(index, message.CredentialEntry.Expires);
                            entry.SetEncryptedPassword(message.CredentialEntry.EncryptedPassword);
                            // ContainsKey was checked under the write lock, so Add cannot meet a
                            // key inserted by another writer. If the same index appears twice in
                            // one batch, only the first message is added.
                            this.Dictionary.Add(index, entry);
                        }
                    }
                }
                finally
                {
                    ReaderWriterLock.ExitWriteLock();
                }

                if (null != this.Metrics)
                {
                    TraceHelper.Tracer.WriteVerbose("[UpdateReplicatedEntries] Reporting entry count as {0}", this.Count);
                    this.Metrics.ReportEntryCount(this.Count);
                }

                tracer.WriteVerbose("[UpdateReplicatedEntries] End");
            }
            finally
            {
                // Released last, after the count has been reported, in the reverse order of
                // acquisition.
                ReaderWriterLock.ExitUpgradeableReadLock();
            }
        }
    }
}
