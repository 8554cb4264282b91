/*
 * Keeps encrypted passwords as entries in a lock-guarded collection keyed by SecureEntryIndex, and
 * hands an entry back only while it is neither expired nor marked deleted. The constructor reads
 * four lock timeouts from the settings before any entry can be stored. Store builds an entry and
 * passes it through StoreEntry. Delete only flags an entry, and the purge methods leave the actual
 * removal to the collection. Dispose releases the collection and clears the reference to it.
 */
#region

using System;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.DataModel;
using Obrotro.DeliveryServices.DataContainer;
using Obrotro.DeliveryServices.Diagnostics;

#endregion

namespace Obrotro.DeliveryServices.CredentialWallet.BL
{
    /// <summary>
    ///   This class contains overloaded members to store and manage entries associated with a site and encrypted credentials for use in a direct authentication connections to XenApp
    /// </summary>
    public class CredentialWallet : ICredentialWallet, IDisposable
    {
        public CredentialWallet(ICredentialWalletSettings credentialWalletSettings)
        {
            CredentialWalletSettings = credentialWalletSettings;

            // Each lock timeout is looked up by a fixed key. A key missing from Timeouts, or a
            // null Timeouts dictionary, gives one second, so settings without timeouts still
            // produce a working collection.
            CredentialWalletEntries = new CredentialWalletEntryCollection(
                GetTimeout(CredentialWalletSettings.Timeouts, "addWriteLock"),
                GetTimeout(CredentialWalletSettings.Timeouts, "addUpgradeableLock"),
                GetTimeout(CredentialWalletSettings.Timeouts, "purgeWriteLock"),
                GetTimeout(CredentialWalletSettings.Timeouts, "purgeUpgradeableLock")
                );
        }

        /// <summary>
        /// The finalizer passes false, but Dispose(bool) does not branch on that flag, so the
        /// collection is disposed on this path too.
        /// </summary>
        ~CredentialWallet()
        {
            Dispose(false);
        }

        private CredentialWalletEntryCollection CredentialWalletEntries { get; set; }

        public ICredentialWalletSettings CredentialWalletSettings { get; set; }

        public void SetSecureEntryCollectionMetrics(ISecureEntryCollectionMetrics metrics)
        {
            // The metrics object is set on the collection, not kept by the wallet, so it goes away
            // when Dispose releases the collection.
            CredentialWalletEntries.Metrics = metrics;
        }

        public virtual ICredentialWalletEntry Store(byte[]encryptedPassword, TimeSpan requestedLifetime)
        {
            // The lifetime is fixed when the entry is built. The password is set before
            // StoreEntry, so the entry is never added without it.
            var cwe = new CredentialWalletEntry(requestedLifetime);
            cwe.SetEncryptedPassword(encryptedPassword);
            StoreEntry(cwe);
            return cwe;
        }

        ///<summary>
        ///  Add a precreated CredentialWalletEntry to the wallet
        ///</summary>
        public virtual void StoreEntry(ICredentialWalletEntry walletEntry)
        {
            // The entry's own Index becomes the key that callers later pass to Retrieve and
            // Delete. What happens on a duplicate index is decided by the collection's Add.
            CredentialWalletEntries.Add(walletEntry.Index, walletEntry);
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "Added entry to wallet. Count = {0}",
                    CredentialWalletEntries.Count
                    );
            }
        }

        public virtual ICredentialWalletEntry Retrieve(SecureEntryIndex index)
        {
            ICredentialWalletEntry CredentialWalletEntry;

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "Retrieving entry {0}.",
                    index
                    );
            }

            // The tests run left to right, so a missing key or a null value stops before Expired
            // or Deleted is read. Any failed test returns null, so a caller cannot tell a missing
            // entry from a stale one.
            if ((CredentialWalletEntries.TryGetValue(index, out CredentialWalletEntry)) && (CredentialWalletEntry != null) && (!CredentialWalletEntry.Expired) && (!CredentialWalletEntry.Deleted))
            {
                return CredentialWalletEntry;
            }

            return null;
        }

        public virtual void Delete(SecureEntryIndex index)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "Removing entry {0}",
                    index
                    );
            }

            // An unknown index is ignored, so deleting twice or deleting a purged entry does
            // nothing.
            if (!CredentialWalletEntries.Contains(index)) return;

            // The entry is flagged rather than removed, so it stays in the collection and Retrieve
            // filters it out.
            CredentialWalletEntries[index].Delete();
            
            if (Tracer.TraceInfo)
            {
                Tracer.WriteInformation(
                    "Entry marked as deleted {0}",
                    index
                    );
            }
        }

        public virtual void PurgeExpired()
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Purging Expired");
            }

            // The collection decides which entries go; the wallet only logs around the call.
            CredentialWalletEntries.PurgeExpired();
            
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Purged Expired");
            }
        }

        public virtual void PurgeAll()
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("PurgeAll");
            }

            CredentialWalletEntries.PurgeAll();
            
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Purged All");
            }
        }

        public virtual int GetStoredCount()
        {
            // Returns the collection's count directly, without the expiry and deletion checks that
            // Retrieve applies.
            return CredentialWalletEntries.Count;
        }

        protected virtual Tracer Tracer
        {
            get
            {
                // Being virtual, this can be overridden by a subclass; by default every wallet
                // writes to the shared TraceHelper tracer.
                return TraceHelper.Tracer;
            }
        }

        protected static TimeSpan GetTimeout(System.Collections.Generic.IDictionary<string, TimeSpan> timeouts, string name)
        {
            // Example: if timeouts holds only purgeWriteLock = 5s, that name gets 5s and the other
            // three names each get one second.
            var defaultTimeout = TimeSpan.FromSeconds(1);

            if (timeouts == null)
            {
                return defaultTimeout;
            }
            if (string.IsNullOrEmpty(name))
            {
                return defaultTimeout;
            }
            if (!timeouts.Keys.Contains(name))
            {
                return defaultTimeout;
            }
            return timeouts[name];
        }

        /// <summary>
        ///   Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The collection has already been released, so the finalizer is suppressed to avoid a
            // second Dispose(false) call.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///   Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose entry collection if we have one
            if (CredentialWalletEntries != null)
            {
                CredentialWalletEntries.Dispose();
                // Clearing the reference makes a repeated Dispose do nothing. Other members that
                // use the collection would then hit a null reference.
                CredentialWalletEntries = null;
            }
        }
    }
}
