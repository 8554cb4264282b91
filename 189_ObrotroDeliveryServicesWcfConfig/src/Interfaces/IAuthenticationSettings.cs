/*
 * Groups server-side authentication choices: the mode, the server's own X.509 certificate, and a
 * list of certificate thumbprint strings.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public interface IAuthenticationSettings
    {
        AuthenticationMode Mode { get; }
        
        X509Certificate2 ServerCertificate { get; }
        
        IList<string> CertificateThumbprints { get; }
    }
}
