/*
 * Exposes the per-service values a service list shows: names, URL, IIS site and path, HTTPS state,
 * status of the IIS and token certificates, and token issuer details.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public interface IServiceSummary
    {
        string FriendlyName { get; }
        string Url { get; }
        string ServiceId { get; }
        string IISSiteName { get; }
        string IISVirtualPath { get; }
        bool IsIISProtectedWithSSL { get; }
        ICertificateStatus IISCertificate { get; }
        ICertificateStatus SecurityKeysContainer { get; }
        string TokenCertificateId { get; }
        string TokenIssuerUrl { get;  }
    }
}
