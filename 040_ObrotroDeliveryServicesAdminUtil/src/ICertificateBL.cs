using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Provides certificate-related functionality.
    /// </summary>
    public interface ICertificateBL
    {
        /// <summary>
        /// Gets all certificates.
        /// </summary>
        IList<ICertificate> GetCertificates();

        /// <summary>
        /// Creates certificate object for specified friendly name.
        /// </summary>
        /// <param name="friendlyName">The friendly name.</param>
        ICertificate CreateCertificate(string friendlyName);

        /// <summary>
        /// Gets the certificate with the given thumbprint.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to get.</param>
        IList<ICertificate> GetCertificate(string thumbprint);

        /// <summary>
        /// Removes the certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        void RemoveCertificate(ICertificate certificate);

        /// <summary>
        /// Adds the certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        void AddCertificate(ICertificate certificate);
    }
}
