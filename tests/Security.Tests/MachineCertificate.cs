using System;
using System.IO;
using System.Security.Cryptography;
using Mono.Security.Cryptography;
using Obrotro.DeliveryServices.Framework.Settings;
using MonoX509 = Mono.Security.X509;

namespace Security.Tests
{
    /// <summary>
    /// The test certificate (Certificates/token.pfx) with its private key in the delivery services'
    /// machine certificate store, where the web application's certificate store reads it. Mono's
    /// X509Store.Add keeps no private key, so it goes in the Mono way: Mono.Security's store import
    /// of the certificate with its key (the key into Mono's machine key pairs).
    /// </summary>
    internal static class MachineCertificate
    {
        public const string Thumbprint = "0100D92A36CC99369927F8E661809C25CF29DCEA";

        public static void Install()
        {
            var pfx = new MonoX509.PKCS12(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates", "token.pfx")), "test");
            var certificate = pfx.Certificates[0];
            certificate.RSA = (RSA)pfx.Keys[0];
            Store().Import(certificate);
        }

        public static void Remove()
        {
            foreach (MonoX509.X509Certificate certificate in Store().Certificates)
            {
                if (string.Equals(CryptoConvert.ToHex(SHA1.Create().ComputeHash(certificate.RawData)), Thumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    Store().Remove(certificate);
                    var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = CryptoConvert.ToHex(certificate.Hash), Flags = CspProviderFlags.UseMachineKeyStore });
                    key.PersistKeyInCsp = false;
                    key.Clear();
                }
            }
        }

        private static MonoX509.X509Store Store()
        {
            return MonoX509.X509StoreManager.LocalMachine.Open(CertificateStoreName.Name, true);
        }
    }
}
