/*
 * Contract for replacing the appliances' authentication certificate, given the certificate's id
 * and the certificate itself.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.DesktopAppliance.PowerShell
{
    public interface IDesktopApplianceBL
    {
        void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);
    }
}
