/*
 * Holds one mesh's registrations in a dictionary keyed by the Uri of each registration's endpoint
 * address, so each address holds at most one entry. Add, reset and remove work by that key, while
 * delete and lookup by registration Id scan the values. DeleteRegistration only marks an entry
 * Deleted; GetPeerAddresses leaves out deleted or expired entries. The purge in MeshCollection
 * removes entries only once Expires has passed. A timeout on Add or Remove is logged through
 * PRSLogger and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data
{
    public class MeshEntry
    {
        public MeshEntry()
        {
            this.Services = new MultiReadWriteDictionary<Uri, RegistrationEntry>();
        }

        #region Properties
        /// <summary>
        /// The setter is private, so the dictionary is never replaced, though callers can still
        /// change its contents through this property.
        /// </summary>
        public MultiReadWriteDictionary<Uri, RegistrationEntry> Services { get; private set; }
        #endregion

        /// <summary>
        /// The match is by endpoint Uri, not Id, so an entry with a different Id at the same
        /// address counts as present.
        /// </summary>
        public bool ContainsRegistration(RegistrationEntry registrationEntry)
        {
            return this.Services.ContainsKey(GetKey(registrationEntry));
        }

        public void AddRegistration(RegistrationEntry registrationEntry)
        {
            if (registrationEntry == null)
                throw new ArgumentNullException("registrationEntry");

            // An empty Id is rejected because GetRegistrationById treats Guid.Empty as no match.
            if (registrationEntry.Id == Guid.Empty)
                throw new ArgumentOutOfRangeException("registrationEntry.Id");

            PRSTracer.Tracer.WriteVerbose("[MeshEntry.AddRegistration] Adding new registration entry...");
            registrationEntry.TraceVerbose();

            try
            {
                this.Services.Add(GetKey(registrationEntry), registrationEntry);
            }
            catch (TimeoutException ex)
            {
                PRSLogger.TimeoutAquiringWriteLock(ex);
                throw;
            }
        }

        public void DeleteRegistration(Guid registrationId)
        {
            if (registrationId == Guid.Empty)
                throw new ArgumentNullException("registrationId");

            // This is a linear scan of all entries, since the dictionary is keyed by address, not
            // by Id.
            RegistrationEntry entryToDelete = this.Services.Values.FirstOrDefault(HasRegistrationId(registrationId));
            if(entryToDelete != null)
            {
                // The entry stays in Services and keeps its address key; only the expiry purge
                // later removes it.
                entryToDelete.State = RegistrationEntry.RegistrationState.Deleted;

                PRSTracer.Tracer.WriteVerbose("[MeshEntry.DeleteRegistration] Registration entry: {0} was marked as Deleted", entryToDelete.Id);
            }
            else
            {
                PRSTracer.Tracer.WriteVerbose("[MeshEntry.DeleteRegistration] Registration entry: {0} was not found, ignore Delete");
            }
        }

        public void ResetRegistration(RegistrationEntry registrationEntry)
        {
            if (registrationEntry == null)
                throw new ArgumentNullException("registrationEntry");

            var key = GetKey(registrationEntry);
            PRSTracer.Tracer.WriteVerbose("[MeshEntry.ResetRegistration] Resetting entry for id {0} and key: {1}", registrationEntry.Id, key);

            // Any entry at this address is removed first. For example, re-registering an address
            // under a new Id replaces the old entry instead of adding a second one.
            if (this.Services.ContainsKey(key))
                this.Services.Remove(key);

            // Going through AddRegistration applies its empty-Id check and timeout logging to the
            // replacement.
            this.AddRegistration(registrationEntry);
        }


        public void RemoveRegistration(RegistrationEntry registrationEntry)
        {
            if (registrationEntry == null)
                throw new ArgumentNullException("registrationEntry");

            PRSTracer.Tracer.WriteVerbose("[MeshEntry.RemoveRegistration] Removing registration entry: {0}...", registrationEntry.Id);

            try
            {
                // Removal is by address key, so this removes whatever entry holds that address,
                // even one with another Id.
                this.Services.Remove(GetKey(registrationEntry));
            }
            catch (TimeoutException ex)
            {
                PRSLogger.TimeoutAquiringWriteLock(ex);
                throw;
            }
        }

        public RegistrationEntry GetRegistrationById(Guid registrationId)
        {
            // Unlike DeleteRegistration, an empty Id returns null instead of throwing.
            if (registrationId == Guid.Empty)
                return null;

            return this.Services.Values.FirstOrDefault(HasRegistrationId(registrationId));
        }

        /// <summary>
        /// Get all the entries that have expired.
        /// </summary>
        public IList<RegistrationEntry> GetExpiredRegistrations()
        {
            // Expiry is judged against DateTime.UtcNow only, so entries marked Deleted but not yet
            // expired are not returned.
            return Services.Values.Where(registrationEntry => registrationEntry != null && registrationEntry.Expires <= DateTime.UtcNow).ToList();
        }

        public IList<PeerNodeAddress> GetPeerAddresses()
        {
            return (
                       from r in Services.Values
                       where r != null && r.IsValid
                       select r.Address).ToList();
        }

        private static Uri GetKey(RegistrationEntry registrationEntry)
        {
            // Address and its EndpointAddress must be non-null here, or this throws
            // NullReferenceException.
            return registrationEntry.Address.EndpointAddress.Uri;
        }

        private static Func<RegistrationEntry, bool> HasRegistrationId(Guid registrationId)
        {
            // Null values are skipped, so FirstOrDefault returns null when no entry has the Id.
            return entry => (entry != null && entry.Id == registrationId);
        }
    }
}
