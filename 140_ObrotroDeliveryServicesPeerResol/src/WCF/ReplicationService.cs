using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using IRegistrationStore=Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.IRegistrationStore;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.PeerResolutionService.WCF
{
    /// <summary>
    /// This implements the operations that are associated with replication.
    /// <para />
    /// Registrations are stored to the local PRS's Registration Store upon receipt.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ReplicationService : IRegistrationReplication
    {
        /// <summary>
        /// The public role that is required to access the replication service.
        /// </summary>
        public const string PeerResolverReplicationRoleName = "accessReplicas";

        #region Constructor and Initialization

        /// <summary>
        /// Replication Service Constructor.
        /// </summary>
        public ReplicationService(IPeerResolverSettings peerResolverSettings, IRegistrationReplication registrationReplication)
        {
            // Load the settings and check any of the inputs
            if(peerResolverSettings == null)
            {
                // Missing settings are treated as a configuration error at construction, so the
                // host is never built without them.
                PRSTracer.Tracer.WriteError("The peer resolver settings could not be located.");
                throw new ConfigurationErrorsException(Resources.PeerResolverSettingsNotFound);
            }

            if (registrationReplication == null)
            {
                PRSTracer.Tracer.WriteError("The registration replication implementation could not be located.");
                // Both checks run before any field is set, so a half-initialised instance is never
                // left behind.
                throw new ConfigurationErrorsException(Resources.RegistrationStoreDoesNotSupportReplication);
            }

            Replicator = registrationReplication;
            // The role is checked against the replication listener endpoint, not the public
            // resolver endpoint.
            Role = new Authorizer(peerResolverSettings.ReplicationSettings.Listener, PeerResolverReplicationRoleName);
        }

        #endregion Constructor and Initialization

        #region Properties

        private Authorizer Role { get; set; }

        private IRegistrationReplication Replicator { get; set; }

        #endregion

        #region Operation Contracts

        /// <summary>
        /// Service contract implementation for replication of a registration's initial
        /// information.  This is used resolver to resolver replication as well as content
        /// resolver to resolver replication.
        /// <para />
        /// Registration entries are stored to the local PRS's Registration Store
        /// </summary>
        /// <param name="registrationEntry">Registration Entry to store.</param>
        public void Store(RegistrationEntry registrationEntry)
        {
            // Every operation checks the role before reaching the store. One-way operations send
            // nothing back, so a failed check reaches the sender as no reply.
            Role.Demand();
            Replicator.Store(registrationEntry);
        }

        /// <summary>
        /// Service contract implementation for replication of a registration deletion.
        /// <para />
        /// Registration entries are deleted from the local PRS's Registration Store
        /// </summary>
        /// <param name="meshId">Mesh of the registration to delete.</param>
        /// <param name="registrationId">Registration id of the registration to delete.</param>
        public void Delete(string meshId, Guid registrationId)
        {
            Role.Demand();
            Replicator.Delete(meshId, registrationId);
        }

        /// <summary>
        /// Service contract implementation for replication of a registration refresh.
        /// <para />
        /// A refresh merely causes the registration expiration to be updated in the local PRS's
        /// Registration Store.
        /// </summary>
        /// <param name="meshId">Mesh of the registration.</param>
        /// <param name="registrationId">Registration id of the registration to refresh.</param>
        /// <param name="expires">new expiration date.</param>
        public void Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            Role.Demand();
            // The expiry comes from the sender and is passed through as it is; this instance does
            // not recompute it from its own refresh interval.
            Replicator.Refresh(meshId, registrationId, expires);
        }

        /// <summary>
        /// Service contract implementation adjusts registration data based on replication
        /// of an update to an existing registration.
        /// </summary>
        /// <param name="registrationEntry">Registration entry.</param>
        public void Update(RegistrationEntry registrationEntry)
        {
            Role.Demand();
            Replicator.Update(registrationEntry);
        }

        /// <summary>
        /// Service contract implementation that responds with information about the
        /// registration meshes the PRS has locally.
        /// </summary>
        ///<returns>
        /// A collection of key info that describes the registrations hosted on this PRS instance.
        /// <para>
        /// The sender can use this data to potentially issue replication requests for any registrations
        /// that the this PRS doesn't have for a particular mesh.
        /// </para>
        /// </returns>
        public IList<KeyInfo> RequestKeyInfo()
        {
            Role.Demand();
            // This operation and ContentRequest are request-reply, so a failed role check does
            // come back to the caller as a fault.
            return Replicator.RequestKeyInfo();
        }

        /// <summary>
        /// Service contract implementation that responds to a request for contents of
        /// one or more registrations.
        /// </summary>
        /// <param name="ids">
        /// The list of Registration ids. A registration id key is the pair: mesh
        /// and registrationId.
        /// </param>
        /// <returns>This returns the replication messages for the requested registrations.</returns>
        public IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids)
        {
            Role.Demand();
            // Each id is a mesh id paired with a registration id, and a registration is looked up
            // by both together.
            return Replicator.ContentRequest(ids);
        }

        #endregion Operation Contracts
    }
}
