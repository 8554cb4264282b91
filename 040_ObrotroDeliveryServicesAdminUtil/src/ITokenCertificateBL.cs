using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Provides features for everything that deals with service token certs
    /// </summary>
    public interface ITokenCertificateBL
    {
        /// <summary>
        /// Assigns the given certificate to the service.
        /// </summary>
        void UpdateServiceTokenCertificate(IISSiteDetails iisSiteDetails, ICertificate certificate);
    }
}
