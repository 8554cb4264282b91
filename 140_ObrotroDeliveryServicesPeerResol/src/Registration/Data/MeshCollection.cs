/*
 * Keeps registered meshes in a multi-reader dictionary keyed by string. It also expires their
 * registrations on a timer. The timer's Tick calls PurgeStaleEntries, which walks every MeshEntry
 * and removes each registration whose Expires time has passed. Callers can also run
 * PurgeStaleEntries directly. A flag checked before and inside a lock on this object lets only one
 * purge run at a time; a caller that sees a purge already running returns without purging. Dispose
 * unhooks and disposes the timer and clears all meshes.
 */
using System;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data
{
    /// <summary>
    /// A collection of registered meshes.
    /// A Mesh is added when the first host attempts to register with that mesh.
    /// </summary>
    public class MeshCollection : MultiReadWriteDictionary<string, MeshEntry>, IDisposable
    {
        #region Fields
        /// <summary>
        /// This timer drives the periodic purge; Dispose sets it to null.
        /// </summary>
        private ExpirationTimer staleEntryTimer;

        /// <summary>
        /// This flag is set in a finally block, so even if Clear or the timer's Dispose throws, the
        /// object counts as disposed and later Dispose calls skip the cleanup.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// True only while a purge runs inside the lock, so a concurrent caller skips the purge
        /// instead of starting a second pass.
        /// </summary>
        private bool isCleaningStaleEntries = false;
        #endregion

        #region Destructor
        /// <summary>
        /// Runs the same cleanup when the object is collected without being disposed; Dispose
        /// suppresses this call.
        /// </summary>
        ~MeshCollection()
        {
            Dispose(true);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Create a collection that periodically removes stale entries.
        /// </summary>
        /// <param name="cleanUpInterval">The length of time to wait before removing stale entries.</param>
        public MeshCollection(TimeSpan cleanUpInterval)
        {
            this.isCleaningStaleEntries = false;
            this.staleEntryTimer = new ExpirationTimer(cleanUpInterval);
            // The timer holds a delegate to this object until the handler is removed in Dispose,
            // so the collection stays reachable for as long as the timer is.
            this.staleEntryTimer.Tick += this.StaleEntryCleanUp;
        }
        #endregion

        #region Methods - IDisposable
        /// <summary>
        /// Disposes the object - implements <see cref="T:System.IDisposable"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // This guard makes repeated Dispose calls clear the entries and dispose the
                    // timer only once.
                    if (!this.disposed)
                    {
                        this.Clear();

                        // Dispose of managed resources
                        if (this.staleEntryTimer != null)
                        {
                            // The handler is removed before the timer is disposed, so no later
                            // Tick can reach StaleEntryCleanUp through this subscription.
                            this.staleEntryTimer.Tick -= this.StaleEntryCleanUp;
                            this.staleEntryTimer.Dispose();
                        }
                        this.Clear();
                    }
                }
                finally
                {
                    this.disposed = true;
                }
            }
            this.staleEntryTimer = null;
        }
        #endregion

        #region Methods

        private void StaleEntryCleanUp(object sender, EventArgs e)
        {
            this.PurgeStaleEntries();
        }

        /// <summary>
        /// Removes registration entries that have expired from the registration store.
        /// </summary>
        public void PurgeStaleEntries()
        {
            // The first check avoids taking the lock while a purge is running. The second check,
            // inside the lock, covers a thread that set the flag between the two checks.
            if (!this.isCleaningStaleEntries)
            {
                lock (this)
                {
                    if (!this.isCleaningStaleEntries)
                    {
                        this.isCleaningStaleEntries = true;
                        try
                        {
                            // Registrations are removed from each MeshEntry's own Services, not
                            // from this dictionary, so enumerating Values is not disturbed; no
                            // mesh is removed here, even one left empty.
                            foreach (MeshEntry meshEntry in Values)
                            {
                                // The result is a list built with ToList, so removing entries in
                                // the inner loop does not change the sequence being enumerated.
                                // For example, an entry expiring at 10:00 goes on a tick at
                                // 10:00:05, while one expiring at 10:01 waits for a later tick.
                                IList<RegistrationEntry> expiredRegistrations = meshEntry.GetExpiredRegistrations();
                                if (expiredRegistrations != null && expiredRegistrations.Count > 0)
                                {
                                    foreach (RegistrationEntry registration in expiredRegistrations)
                                    {
                                        meshEntry.RemoveRegistration(registration);
                                    }
                                }
                            }
                        }

                        finally
                        {
                            // The flag is reset in finally, so an exception during removal, such
                            // as a rethrown TimeoutException, does not block every later purge.
                            this.isCleaningStaleEntries = false;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
