using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data
{
    /// <summary>
    /// The data container for peer registrations.
    /// Implementations must support concurrency.  Multiple threads may attempt to add,
    /// refresh or update the same registration.  Once can succeed and the other may
    /// fail, depending on when the lock is acquired.
    /// <para />
    /// Replication - Registrations can be replicated from another resolver service to another.
    /// They can be replicated via peer to peer mechanisms or from the content resolver to
    /// an end-point resolver.
    /// </summary>
    public interface IRegistrationStore
    {
        /// <summary>
        /// Given registration information, adds the registration data to the store.
        /// </summary>
        /// <param name="registrationEntry">Information about the registration.</param>
        void StoreRegistrationEntry(RegistrationEntry registrationEntry);

        /// <summary>
        /// Deletes the registration with the specified mesh id and registration id.
        /// </summary>
        /// <param name="meshId">The mesh id.</param>
        /// <param name="registrationId">The registration id.</param>
        void DeleteRegistration(string meshId, Guid registrationId);

        /// <summary>
        /// Retrieves the registration details for the given mesh and registration id.
        /// </summary>
        /// <param name="meshId">The mesh id.</param>
        /// <param name="registrationId">The registration id.</param>
        /// <returns>
        /// The registration entry for the registration.
        /// </returns>
        RegistrationEntry GetRegistrationEntry(string meshId, Guid registrationId);

        /// <summary>
        /// Refreshes the registration with the specified meshId and registrationId.
        /// </summary>
        /// <param name="meshId">The mesh id.</param>
        /// <param name="registrationId">The registration id.</param>
        /// <param name="expires">The expires date.</param>
        void RefreshRegistration(string meshId, Guid registrationId, DateTime expires);

        /// <summary>
        /// Applies updated registration information to an existing registration entry.
        /// </summary>
        /// <param name="registrationEntry">Information about the registration.</param>
        void UpdateRegistrationEntry(RegistrationEntry registrationEntry);

        /// <summary>
        /// Determines whether the registration mesh exists.  This method peforms a meshId
        /// based garbage collection which removes stale registrations from the mesh.
        /// </summary>
        /// <param name="meshId">The mesh id.</param>
        /// <returns>true if the mesh exists, otherwise false</returns>
        bool MeshExists(string meshId);

        /// <summary>
        /// For the specified registration mesh, obtains the peer NodeAddresses
        /// </summary>
        /// <param name="meshId">The registration mesh id</param>
        /// <returns>The collection of <see cref="PeerNodeAddress"/></returns>
        IList<PeerNodeAddress> GetPeerAddresses(string meshId);
    }
}
