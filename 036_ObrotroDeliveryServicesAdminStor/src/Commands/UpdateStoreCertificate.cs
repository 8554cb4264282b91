/*
 * Wraps Update-DSStoreCertificate for one store service. The constructor fixes the site id,
 * virtual path and certificate thumbprint as parameters, and SetResult ignores the command's
 * output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateStoreCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateStoreCertificate(IISSiteDetails storeLocation, ICertificate certificate)
        {
            BuildParameters(storeLocation, certificate);
        }

        public string CommandText
        {
            get { return "Update-DSStoreCertificate"; }
        }

        private void BuildParameters(IISSiteDetails storeLocation, ICertificate certificate)
        {
            Parameters.Add("StoreServiceSiteId", storeLocation.Id);
            Parameters.Add("StoreServiceVirtualPath", storeLocation.VirtualPath);
            // Only the thumbprint identifies the certificate. It is read in the constructor, so
            // the certificate must be non-null at that point.
            Parameters.Add("Thumbprint", certificate.Thumbprint);
        }
        
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
