using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Certificates
{
    /// <summary>
    /// Creates self-signed certificates with an RSA key pair. The key is made by the runtime's own
    /// RSA implementation (CertificateRequest signs the certificate with it) and is then imported with
    /// the certificate into the machine key set, kept there and exportable only when asked for. The
    /// provider type names the CryptoAPI provider kind that holds the key: only the RSA ones can.
    /// </summary>
    public static class SelfSignedCertificate
    {
        public const string DefaultSigningAlgorithm = "SHA256";

        public const uint DefaultKeyLength = 2048;

        /// <summary>
        /// PROV_RSA_AES.
        /// </summary>
        public const uint DefaultProviderType = 24;

        /// <summary>
        /// PROV_RSA_FULL, PROV_RSA_SIG, PROV_RSA_SCHANNEL and PROV_RSA_AES.
        /// </summary>
        private static readonly uint[] RsaProviderTypes = { 1, 2, 12, 24 };

        /// <summary>
        /// A certificate for the X.500 name, valid from now until it expires, signed with the hash
        /// algorithm named (for example "SHA256") by its own private key of the given length.
        /// </summary>
        public static X509Certificate2 Create(string x500, DateTime expires, uint keyLength, string algorithm, uint cspType, bool exportable)
        {
            if (Array.IndexOf(RsaProviderTypes, cspType) < 0)
            {
                throw new ArgumentOutOfRangeException("cspType", cspType, "Only an RSA provider type can hold the key of the certificate.");
            }

            using (var key = new RSACryptoServiceProvider((int)keyLength))
            {
                var request = new CertificateRequest(new X500DistinguishedName(x500), key, new HashAlgorithmName(algorithm.ToUpperInvariant()), RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));

                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now, expires))
                {
                    X509KeyStorageFlags storageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
                    if (exportable)
                    {
                        storageFlags |= X509KeyStorageFlags.Exportable;
                    }

                    return new X509Certificate2(certificate.Export(X509ContentType.Pfx), (string)null, storageFlags);
                }
            }
        }
    }
}
