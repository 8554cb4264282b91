/*
 * Data contract naming one registration by mesh id and registration id, with a deleted flag, as
 * returned by RequestKeyInfo; it carries no entry content.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract
{
    [DataContract]
    public class KeyInfo
    {
        [DataMember]
        public string MeshId { get; set; }
        [DataMember]
        public Guid RegistrationId { get; set; }
        [DataMember]
        public bool Deleted { get; set; }
    }
}
