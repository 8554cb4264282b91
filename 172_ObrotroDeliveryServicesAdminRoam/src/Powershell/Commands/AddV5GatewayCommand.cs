/*
 * Names the Add-DSGlobalV5Gateway command. Unlike the V9 and V10 commands, it sends
 * DeploymentType, ClusterNodes and SilentAuthenticationUrls, and it omits Logon, SmartCardFallback
 * and IPAddress.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddV5GatewayCommand : PowerShellCommandNoResultBase
    {

        public AddV5GatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Add-DSGlobalV5Gateway";
            Parameters.Add("Id", gateway.ID);
            Parameters.Add("Name", gateway.Name);
            Parameters.Add("Address", gateway.Address);
            // Default is sent as IsDefault, and the DTO's URL properties map to parameter names
            // ending in "Url" or "Urls".
            Parameters.Add("IsDefault", gateway.Default);
            // DeploymentType goes as its ToString text; the flags and lists are passed as the DTO
            // holds them.
            Parameters.Add("DeploymentType", gateway.DeploymentType.ToString());
            Parameters.Add("CallbackUrl", gateway.CallbackURL);
            Parameters.Add("SessionReliability", gateway.SessionReliability);
            Parameters.Add("RequestTicketTwoSTA", gateway.RequestTicketTwoSTA);
            Parameters.Add("ClusterNodes", gateway.ClusterNodes);
            Parameters.Add("SilentAuthenticationUrls", gateway.SilentAuthenticationURLs);
            Parameters.Add("SecureTicketAuthorityUrls", gateway.SecureTicketAuthorityURLs);
        }
    }
}
