/*
 * Describes a wallet entry: a disposable secure entry whose encrypted password bytes can be read
 * and replaced.
 */
using System;
using Obrotro.DeliveryServices.DataContainer;

namespace Obrotro.DeliveryServices.CredentialWallet.DataModel
{
    public interface ICredentialWalletEntry : ISecureEntry, IDisposable
    {
        byte[] GetEncryptedPassword();

        void SetEncryptedPassword(byte[] encryptedPassword);
    }
}
