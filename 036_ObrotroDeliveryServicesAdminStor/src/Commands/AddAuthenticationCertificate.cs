/*
 * Builds the parameters for the Add-DSStoreAuthenticationCertificate cmdlet, which ties a store
 * service's IIS site to an authentication service, its token issuer URL and its signing
 * certificate. The constructor fills Parameters once, and the cmdlet name comes from CommandText.
 * Anything the cmdlet returns is dropped by the empty SetResult.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class AddAuthenticationCertificate: PowerShellCommandBase, IPowerShellCommand
    {
        public AddAuthenticationCertificate(IISSiteDetails storeLocation, string authServiceId,
                                            string authServiceTokenIssuerUrl, string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate)
        {
            // Every parameter is added here at construction, so the command is complete as soon as
            // it exists; no other member adds to Parameters later.
            BuildParameters(storeLocation, authServiceId, authServiceTokenIssuerUrl, authServiceTokenCertificateId, authServiceTokenCertificate);
        }

        private void BuildParameters(IISSiteDetails storeLocation, string authServiceId, string authServiceTokenIssuerUrl, string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate)
        {
            
            Parameters.Add("StoreServiceSiteId", storeLocation.Id);
            Parameters.Add("StoreServiceVirtualPath", storeLocation.VirtualPath);

            Parameters.Add("AuthProducerServiceId", authServiceId);
            Parameters.Add("TokenIssuerUrl", authServiceTokenIssuerUrl);
            Parameters.Add("AuthCertificateId", authServiceTokenCertificateId);
            // Only the certificate's thumbprint is sent, not the certificate object itself; a null
            // certificate throws NullReferenceException here, during construction.
            Parameters.Add("AuthCertificateThumbprint", authServiceTokenCertificate.Thumbprint);
        }


        public string CommandText
        {
            get
            {
                return "Add-DSStoreAuthenticationCertificate";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            
        }
    }
}
