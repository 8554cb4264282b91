/*
 * Builds ICertificate objects from raw certificate bytes, traces their identity to the log,
 * exports an X509Certificate2 as PFX bytes and pulls the common name out of a distinguished name.
 * GetCertificateFromRawData creates the configured implementation type by reflection and imports
 * the bytes into it. TraceCertificateFromRawData builds on that method, and the Certificate
 * wrapper calls back into the export and name helpers.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    public static class CertificateHelpers
    {
        public const X509ContentType CertificateExportContentType = X509ContentType.Pfx;

        /// <summary>
        /// The type must implement ICertificate and have a public parameterless constructor;
        /// otherwise the creation or the cast below throws.
        /// </summary>
        private static Type CertificateImplementationClass = typeof(Certificate);

        public static ICertificate GetCertificateFromRawData(byte[] certificateRawData)
        {
            if (certificateRawData == null)
            {
                throw new ArgumentNullException("certificateRawData");
            }
            try
            {
                // Try to instantiate the impl class we are configured for. If it fails it will throw.
                var certificate = (ICertificate)Activator.CreateInstance(CertificateImplementationClass);

                certificate.Import(certificateRawData);
                return certificate;
            }
            catch (Exception e)
            {
                Logger.LogException(e, Resources.ExceptionInCertificateImport_Error_LogMessage);
                // Any creation or import failure is logged, then rethrown with its original stack.
                throw;
            }
        }

        public static void TraceCertificateFromRawData(byte [] certificateByte)
        {
            // A null array is skipped silently, but an import failure still propagates from
            // GetCertificateFromRawData.
            if( certificateByte != null)
            {
                ICertificate cert = CertificateHelpers.GetCertificateFromRawData(certificateByte);
                if(cert != null)
                {
                    Logger.TraceInfo("Certificate Thumbprint: {0}",cert.Thumbprint);
                    Logger.TraceInfo("Certificate Friendly Name: {0}",cert.FriendlyName);
                    Logger.TraceInfo("Certificate Issued By: {0}",cert.IssuedBy);
                    Logger.TraceInfo("Certificate Issued To: {0}",cert.IssuedTo);
                    return;
                }
            }
        }

        public static byte[] ExportToRawData(this X509Certificate2 certificate)
        {
            // Exported as PFX with no password.
            return certificate.Export(CertificateExportContentType);
        }

        public static string GetCommonName(this X500DistinguishedName distinguishedName)
        {
            var subjectName = distinguishedName.Name;
            if (subjectName == null)
            {
                return String.Empty;
            }
            // Only the text after the first "CN=" is kept, through to the end: "CN=web01, O=Org"
            // gives "web01, O=Org".
            var indexOfCommonName = subjectName.IndexOf("CN=");
            // Return the distinguished name if no common name was found
            return IsFoundCommonName(indexOfCommonName)
                       ? subjectName.Substring(indexOfCommonName + 3)
                       : subjectName;
        }

        private static bool IsFoundCommonName(int indexOfCommonName)
        {
            return indexOfCommonName == -1 ? false : true;
        }
    }
}
