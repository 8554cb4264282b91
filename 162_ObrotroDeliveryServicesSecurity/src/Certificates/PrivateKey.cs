using System;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Certificates
{
    /// <summary>
    /// Who may read the private key of a certificate: the access rules of the CryptoAPI key container
    /// that holds it.
    /// </summary>
    public static class PrivateKey
    {
        /// <summary>
        /// Allows the account ("domain\name") to read the certificate's private key.
        /// </summary>
        public static void AddReadAccessToPrivateKey(X509Certificate2 certificate, string account)
        {
            ChangeKeySecurity(certificate, security => security.AddAccessRule(new CryptoKeyAccessRule(account, CryptoKeyRights.GenericRead, AccessControlType.Allow)));
        }

        /// <summary>
        /// Takes the read access to the certificate's private key from the account.
        /// </summary>
        public static void RemoveReadAccessFromPrivateKey(X509Certificate2 certificate, string account)
        {
            ChangeKeySecurity(certificate, security => security.RemoveAccessRule(new CryptoKeyAccessRule(account, CryptoKeyRights.GenericRead, AccessControlType.Allow)));
        }

        /// <summary>
        /// The key container is opened again with the changed access rules, which writes them.
        /// </summary>
        private static void ChangeKeySecurity(X509Certificate2 certificate, Action<CryptoKeySecurity> change)
        {
            CspKeyContainerInfo container = ((RSACryptoServiceProvider)certificate.PrivateKey).CspKeyContainerInfo;
            var parameters = new CspParameters(container.ProviderType, container.ProviderName, container.KeyContainerName)
            {
                Flags = CspProviderFlags.UseExistingKey | (container.MachineKeyStore ? CspProviderFlags.UseMachineKeyStore : CspProviderFlags.NoFlags),
                CryptoKeySecurity = container.CryptoKeySecurity
            };

            change(parameters.CryptoKeySecurity);

            using (new RSACryptoServiceProvider(parameters))
            {
            }
        }
    }
}
