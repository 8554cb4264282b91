/*
 * Names the Remove-DSStoreFromGlobalServicesAndAccounts command and identifies the store by its
 * IIS site Id and raw VirtualPath as two parameters. It does not use the combined string that
 * GetServiceRef builds from them.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class RemoveStoreFromServicesAndAccountsCommand : PowerShellCommandNoResultBase
    {
        public RemoveStoreFromServicesAndAccountsCommand(IISSiteDetails siteDetails)
        {
            CommandText = "Remove-DSStoreFromGlobalServicesAndAccounts";
            Parameters.Add("StoreSiteId", siteDetails.Id);
            Parameters.Add("StoreVirtualPath", siteDetails.VirtualPath);
        }
    }
}
