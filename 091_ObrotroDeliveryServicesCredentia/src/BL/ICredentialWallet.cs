/*
 * Declares the wallet store. Entries are created from an encrypted password and a lifetime, or
 * added whole. They are looked up or removed by SecureEntryIndex, purged when expired or all at
 * once, and counted, and the wallet can be given collection metrics.
 */
using System;
using Obrotro.DeliveryServices.CredentialWallet.DataModel;
using Obrotro.DeliveryServices.DataContainer;

namespace Obrotro.DeliveryServices.CredentialWallet.BL
{
    public interface ICredentialWallet
    {
        ICredentialWalletEntry Store(byte[] encryptedPassword, TimeSpan requestedLifetime);

        void StoreEntry(ICredentialWalletEntry walletEntry);

        ICredentialWalletEntry Retrieve(SecureEntryIndex index);

        void Delete(SecureEntryIndex index);

        void PurgeExpired();

        void PurgeAll();

        int GetStoredCount();

        void SetSecureEntryCollectionMetrics(ISecureEntryCollectionMetrics metrics);
    }
}
