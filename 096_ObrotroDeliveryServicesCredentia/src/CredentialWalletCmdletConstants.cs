/*
 * Holds the cmdlet noun shared by the add and remove cmdlets.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Installer
{
    public static class CredentialWalletCmdletConstants
    {
        /// <summary>
        /// Joined with each cmdlet's verb to form Add-DSCredentialWallet and
        /// Remove-DSCredentialWallet.
        /// </summary>
        public const string CREDENTIAL_WALLET_NOUN = "DSCredentialWallet";
    }
}
