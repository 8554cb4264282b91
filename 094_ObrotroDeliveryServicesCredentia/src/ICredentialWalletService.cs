using System;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    /// <summary>
    /// Client-facing contract; the namespace must match on both ends or calls fail to bind.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/CredentialWallet/AccessService")]
    public interface ICredentialWalletService
    {
        /// <summary>
        /// Store a clear text password encrypted as a byte array.  
        /// Returns a reference to the stored credential.
        /// </summary>
        /// <param name="encryptedPassword">clear text password encrypted</param>
        /// <param name="suggestedLifetime">suggested time to keep the blob in the wallet</param>
        /// <returns>Returns a Credentials object</returns>
        [OperationContract]
        Credentials Store(byte[] encryptedPassword, TimeSpan suggestedLifetime);

        /// <summary>
        /// Retrieve the blob and return the stored credential
        /// </summary>
        /// <param name="index">reference to the credential stored in the credential wallet</param>
        /// <returns>return a Credentials object</returns>
        [OperationContract]
        Credentials Retrieve(byte[] index);

        /// <summary>
        /// Deletes the blob in the credential wallet corresponding to the index.
        /// </summary>
        /// <param name="index">reference the credential(s) stored in the credential wallet</param>
        [OperationContract(IsOneWay = true)]
        void Delete(byte[] index);
    }
}
