using System;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using System.Linq;

using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.DeliveryServices.Security.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    /// <summary>
    /// Helpers for certificate stores and thumbprints.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Parses a store name, ignoring case.
        /// </summary>
        /// <param name="storeName">The name to parse.</param>
        /// <param name="storeNameEnum">The parsed store name.</param>
        /// <returns>True if the name was parsed.</returns>
        public static bool TryParseStoreName(string storeName, out StoreName storeNameEnum)
        {
            var result = false;
            storeNameEnum = default(StoreName);

            if (!string.IsNullOrEmpty(storeName))
            {
                var storeEnumNames = Enum.GetNames(typeof(StoreName));
                var types = Enum.GetValues(typeof(StoreName)) as StoreName[];

                if (types != null)
                {
                    // Relies on Enum.GetNames and Enum.GetValues returning names and values in the
                    // same order, so index i pairs them.
                    for (var i = 0; i < types.Length; ++i)
                    {
                        if (string.Compare(storeName, storeEnumNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            storeNameEnum = types[i];
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Parses a store location, ignoring case.
        /// </summary>
        /// <param name="location">The location to parse.</param>
        /// <param name="storeLocation">The parsed store location.</param>
        /// <returns>True if the location was parsed.</returns>
        public static bool TryParseStoreLocation(string location, out StoreLocation storeLocation)
        {
            var result = false;
            storeLocation = default(StoreLocation);

            if (!string.IsNullOrEmpty(location))
            {
                var storeLocationNames = Enum.GetNames(typeof(StoreLocation));
                var types = Enum.GetValues(typeof(StoreLocation)) as StoreLocation[];

                if (types != null)
                {
                    for (var i = 0; i < types.Length; ++i)
                    {
                        if (string.Compare(location, storeLocationNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            storeLocation = types[i];
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a certificate by thumbprint in a store.
        /// </summary>
        /// <param name="name">The store name.</param>
        /// <param name="location">The store location.</param>
        /// <param name="thumbprint">The thumbprint of the certificate.</param>
        /// <returns>A copy of the certificate, or null if it was not found.</returns>
        public static X509Certificate2 GetCertificate(StoreName name, StoreLocation location, string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            X509Certificate2 cert;
            var certStore = new X509Store(name, location);
            // The store is closed in the finally; FindCertificateInStore returns a copy, so the
            // result stays valid after Close.
            certStore.Open(OpenFlags.ReadOnly);
            try
            {
                cert = Util.FindCertificateInStore(certStore, thumbprint);
            }
            finally
            {
                certStore.Close();
            }

            return cert;
        }

        /// <summary>
        /// Finds a certificate by thumbprint in a store.
        /// </summary>
        /// <param name="name">The store name.</param>
        /// <param name="location">The store location.</param>
        /// <param name="thumbprint">The thumbprint of the certificate.</param>
        /// <returns>A copy of the certificate, or null if it was not found.</returns>
        public static X509Certificate2 GetCertificate(string name, StoreLocation location, string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            X509Certificate2 cert;
            var certStore = new X509Store(name, location);
            certStore.Open(OpenFlags.ReadOnly);
            try
            {
                cert = Util.FindCertificateInStore(certStore, thumbprint);
            }
            finally
            {
                certStore.Close();
            }

            return cert;
        }

        /// <summary>
        /// Finds the single certificate with the given thumbprint in an open store.
        /// </summary>
        /// <param name="store">The open store.</param>
        /// <param name="thumbprint">The thumbprint of the certificate.</param>
        /// <returns>A copy of the certificate, or null if it was not found.</returns>
        private static X509Certificate2 FindCertificateInStore(X509Store store, string thumbprint)
        {
            Tracer t = Trace.Tracer;
            X509Certificate2Collection storeCertificates = null;
            X509Certificate2 returnCertificate = null;

            try
            {
                storeCertificates = store.Certificates;
                foreach (var cert in from X509Certificate2 cert in storeCertificates 
                                        where string.Compare(thumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase) == 0 
                                        select cert)
                {
                    t.WriteVerbose("Certificate: {0}({1}) found for; Store: {2}, Location: {3}, Thumbprint: {4}", cert.FriendlyName, cert.SubjectName.Name,
                        store.Name, store.Location, thumbprint);

                    // A second match with the same thumbprint is treated as ambiguous and throws
                    // rather than picking one.
                    if (returnCertificate != null)
                    {
                        t.WriteError("More than one certificate found for; Store: {0}, Location: {1}, Thumbprint: {2}", store.Name, store.Location, thumbprint);
                        throw new Exception(string.Format(CultureInfo.CurrentCulture, Resources.MoreThanOneCertificateWithThumbprintFormat, thumbprint));
                    }

                    // Make a copy so we can reset the certificates in the finally block.
                    returnCertificate = new X509Certificate2 (cert);
                }
            }
            finally
            {
                if (storeCertificates != null)
                {
                    // Every store-owned instance is reset, including when the duplicate check
                    // throws.
                    foreach (X509Certificate2 c in storeCertificates)
                    {
                        c.Reset();
                    }
                }
            }

            return returnCertificate;
        }

        #region Thumbprint/Hash conversion helpers

        /// <summary>
        /// Converts the byte array to a string equivalent that can be used on an identifier.
        /// </summary>
        /// <param name="hash">The hash to convert.</param>
        /// <returns>The hexadecimal thumbprint.</returns>
        [Localizable(false)]
        public static string HashToThumbprint(byte[] hash)
        {
            if (hash == null)
            {
                throw new System.ArgumentNullException("hash");
            }

            StringBuilder sb = new StringBuilder();
            foreach (var h in hash)
            {
                // Two uppercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0AFF".
                sb.Append(h.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// This is the opposite of HashToThumbprint, it converts a thumbprint to byte array.
        /// </summary>
        /// <param name="toConvert">The hexadecimal thumbprint.</param>
        /// <returns>The hash bytes.</returns>
        [Localizable(false)]
        public static byte[] ThumbprintToHash(string toConvert)
        {
            if (string.IsNullOrEmpty(toConvert))
            {
                throw new ArgumentNullException("toConvert");
            }

            // Expects an even-length hex string; an odd length makes toConvert[i + 1] go out of
            // range.
            var hash = new byte[toConvert.Length / 2];
            for (var i = 0; i < toConvert.Length; i += 2)
            {
                // Each pair of characters becomes one byte, e.g. "0AFF" gives {0x0A, 0xFF}; a
                // non-hex pair throws FormatException.
                hash[i / 2] = byte.Parse(new string(new char[] { toConvert[i], toConvert[i + 1] }), NumberStyles.HexNumber);
            }

            return hash;
        }
        #endregion
    }
}
