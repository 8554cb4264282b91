/*
 * Describes an X.509 certificate as the admin code uses it: display names, whether it is valid and
 * why not, expiry timing and date strings, the thumbprint, and the underlying certificate with its
 * raw bytes. It also offers a properties dialog for a window handle and loading from raw bytes.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    /// <summary>
    /// Interface for an object representing an X.509 certificate
    /// </summary>
    public interface ICertificate
    {
        string FriendlyName { get; }
        string IssuedTo { get; }
        string Host { get; }
        string IssuedBy { get; }
        bool IsValid { get; }
        InvalidCertificateReason? InvalidReason { get; }
        TimeSpan TimeBeforeExpired { get; }
        DateTime ExpiryDate { get; }
        DateTime NotValidBeforeDate { get; }
        string ExpirationDateString { get; }
        string EffectiveDateString { get; }
        string Thumbprint { get; }

        void DisplayCertificateProperties(IntPtr window);
        X509Certificate2 RawCertificate { get; }
        void Import(byte[] rawData);
        byte[] RawData { get;  }
    }
}
