/*
 * Data contract pairing a credential key with a Deleted flag.
 */
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    [DataContract]
    public class KeyInfo
    {
        [DataMember]
        public byte[] Key { get; set; }

        [DataMember]
        public bool Deleted { get; set; }
    }
}
