/*
 * Keeps passwords out of claims by encrypting each one under a freshly generated symmetric key,
 * storing only the ciphertext's UTF-8 bytes in the credential wallet service, and returning the
 * base64 wallet index, base64 key and UTC expiry as claim properties. GetPassword reverses these
 * steps using those properties, and DeletePassword removes the stored entry by its index. The
 * wallet never receives the key and the claim never holds the ciphertext, so both are needed to
 * recover a password. Every public method resolves the wallet service afresh through
 * GetCredentialWallet.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
    using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
    using Obrotro.DeliveryServices.ServiceLocator;

    [Localizable(false)]
    [SuppressMessage("Localization", "Localizability:NonLocalizable", Justification = "This is a proxy class")]
    public static class Proxy
    {
        /// <summary>
        /// One instance serves both directions, so stored bytes decode back to the same ciphertext
        /// string; the false argument turns off the byte order mark preamble.
        /// </summary>
        private static readonly UTF8Encoding ENCODING = new UTF8Encoding(false);

        //
        // Encrypt the given password and store it in the Credential Wallet, returning the claim properties needed to retrieve it
        //
        public static Dictionary<string, string> StorePassword(string password, TimeSpan suggestedLifetime)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            //
            // Generate a key for symmetric ciphering
            //
            var decipherKey = SymmetricCipher.GenerateNewKeyData();
            //
            // Encrypt the password
            //
            string encryptedPassword = SymmetricCipher.EncryptString(password, decipherKey, false);
            // An empty ciphertext or key yields null rather than an exception;
            // CreateHasPasswordClaim turns a null result into its own failure.
            if (!String.IsNullOrEmpty(encryptedPassword) && decipherKey != null && decipherKey.Length > 0)
            {
                //
                // Store the encrypted password using the Credential Wallet Service
                //
                var walletService = GetCredentialWallet();
                Dictionary<string, string> props = null;
                Credentials credential = walletService.Store(ENCODING.GetBytes(encryptedPassword), suggestedLifetime);
                // The wallet's index bytes become the reference property. For example, a 3-byte
                // index gives a 4-character string, while an empty index gives an empty string and
                // leaves props null.
                string index = Convert.ToBase64String(credential.Index);
                // The expiry comes from the service's record; suggestedLifetime is only passed
                // along to Store.
                DateTime expires = credential.Expires;

                if (!String.IsNullOrEmpty(index))
                {
                    //
                    // Create the additional properties which includes the encryption/decipher token
                    //
                    props = new Dictionary<string, string>(3)
                    {
                        {HasPasswordClaim.WalletReferenceProperty, index},
                        {HasPasswordClaim.KeyProperty, decipherKey.GetBase64String()},
                        {HasPasswordClaim.ExpiryProperty, expires.ToUniversalTime().ToString("o")}
                    };
                }
                // Null here means the entry was stored but no usable reference came back.
                return props;
            }
            return null;
        }

        //
        // Get an encrypted password from the Credential Wallet for the given walletReference, and decipher it using the given key data
        //
        public static string GetPassword(string walletReference, string keyData, DateTime expires)
        {
            if (String.IsNullOrEmpty(walletReference))
            {
                throw new ArgumentNullException("walletReference");
            }
            ICredentialWalletService walletService = GetCredentialWallet();
            // The reference must be the base64 text written by StorePassword; malformed text makes
            // Convert.FromBase64String throw a FormatException before the service is called.
            Credentials credential = walletService.Retrieve(Convert.FromBase64String(walletReference));
            // A missing entry is traced and reported as PasswordNotFoundException, kept separate
            // from the CredentialWalletException used for decode and decrypt failures.
            if (credential == null)
            {
                ClaimsSpecializationsTracer.Tracer.WriteWarning("Failed to retrieve encrypted password from Credential Wallet for index: {0}", walletReference);
                throw new PasswordNotFoundException(Resources.FailedToRetrievePassword);
            }
            //
            // Convert the encrypted password to a string
            //
            string encryptedPassword = ENCODING.GetString(credential.EncryptedPassword);
            if (String.IsNullOrEmpty(encryptedPassword))
            {
                ClaimsSpecializationsLogger.PasswordNotDecoded();
                throw new CredentialWalletException(Resources.PasswordNotDecoded);
            }
            //
            // Decrypt the password
            //
            string password = SymmetricCipher.DecryptString(encryptedPassword, keyData.FromBase64String());
            // A null result from decryption with the key decoded from the claim's base64 text is
            // logged and raised as CredentialWalletException.
            if (password == null)
            {
                ClaimsSpecializationsLogger.PasswordNotDeciphered();
                throw new CredentialWalletException(Resources.PasswordNotDeciphered);
            }
            return password;
        }

        public static void DeletePassword(string walletReference)
        {
            if (String.IsNullOrEmpty(walletReference))
            {
                throw new ArgumentNullException("walletReference");
            }
            ICredentialWalletService walletService = GetCredentialWallet();
            // Deletion is keyed only by the decoded index, so the key and expiry are not needed
            // here.
            walletService.Delete(Convert.FromBase64String(walletReference));
        }

        #region Private Methods

        /// <summary>
        /// Resolves the wallet through the service locator on each call and throws instead of
        /// returning null, so callers can use the result directly.
        /// </summary>
        private static ICredentialWalletService GetCredentialWallet()
        {
            //
            // Attempt to get an instance of the Credential Wallet service.
            //
            var walletService = ServiceLocation.GetInstanceOrDefault<ICredentialWalletService>();
            if (walletService == null)
            {
                ClaimsSpecializationsLogger.FailedToFindWalletProxy();
                throw new CredentialWalletException(Resources.FailedToFindWalletProxy);
            }
            return walletService;
        }

        #endregion
    }
}
