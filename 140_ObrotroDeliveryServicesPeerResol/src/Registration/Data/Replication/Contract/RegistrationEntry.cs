using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract
{
    /// <summary>
    /// One client's registration in a mesh, holding its address, expiry and state.
    /// </summary>
    public class RegistrationEntry
    {
        #region Enums
        public enum RegistrationState 
        { 
            Registered = 0, 
            Deleted = 1
        }
        #endregion

        #region Properties
        /// <summary>
        /// Whether the Entry has expired or been deleted.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // An entry is valid only while it is not deleted and its expiry is still in the
                // future.
                return !IsDeleted && !HasExpired;
            }
        }

        /// <summary>
        /// Whether the Entry has been deleted.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return State == RegistrationState.Deleted;
            }
        }

        /// <summary>
        /// Whether the Entry has expired.
        /// </summary>
        public bool HasExpired
        {
            get
            {
                // Compared with UtcNow, so Expires is expected to be in UTC; an entry expiring at
                // exactly the current instant already counts as expired.
                return Expires <= DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Address of the client used to join the Peer Mesh.
        /// </summary>
        public PeerNodeAddress Address { get; set; }

        /// <summary>
        /// ID of the client (usually the Machine Id).
        /// </summary>
        public Guid ClientId { get; set; }

        /// <summary>
        /// Gets expires.
        /// </summary>
        public DateTime Expires { get; set; }

        /// <summary>
        /// The ID of the mesh to join.
        /// </summary>
        public string MeshId { get; set; }

        /// <summary>
        /// The ID of the registration.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The state of the entry.
        /// </summary>
        public RegistrationState State { get; set; }
        #endregion

        #region Methods
        public void TraceVerbose()
        {
            // The formatting work is skipped unless verbose tracing is on.
            if (PRSTracer.Tracer.TraceVerbose)
            {
                PRSTracer.Tracer.WriteVerbose("Registration Entry: {0} in mesh: {1} for client: {2}", Id, MeshId, ClientId);
                PRSTracer.Tracer.WriteVerbose("\tExpires at: {0}", Expires);

                var ipAddresses = string.Empty;
                // Address must not be null when verbose tracing is on.
                foreach (var ipAddress in Address.IPAddresses)
                {
                    ipAddresses += string.Format("{0}{1}", (ipAddresses.Length > 0 ? ", " : string.Empty), ipAddress);
                }

                PRSTracer.Tracer.WriteVerbose("\tEndpoint at: {0}", Address.EndpointAddress);
                PRSTracer.Tracer.WriteVerbose("\tIP Addresses: {0}", ipAddresses);
            }
        }
        #endregion
    }
}
