/*
 * Copies a wallet entry's inner index, encrypted password and expiry into a Credentials contract
 * object for the service to return.
 */
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.DataModel;

namespace Obrotro.DeliveryServices.CredentialWallet.WCFService
{
    internal static class CredentialsFactory
    {
        public static Credentials Create(ICredentialWalletEntry walletEntry)
        {
            // A null entry maps to null instead of to an empty Credentials object.
            if (walletEntry == null)
            {
                return null;
            }
            Credentials credentials = new Credentials();
            credentials.Index = walletEntry.Index.InnerIndex;
            credentials.EncryptedPassword = walletEntry.GetEncryptedPassword();
            credentials.Expires = walletEntry.Expires;
            return credentials;
        }
    }
}
