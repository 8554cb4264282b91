/*
 * Names the Add-DSGlobalV10Gateway command and binds gateway fields to named parameters. The
 * parameter set is the same as the V9 command's; only the command name differs.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{


    [Localizable(false)]
    public class AddV10GatewayCommand : PowerShellCommandNoResultBase
    {

        public AddV10GatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Add-DSGlobalV10Gateway";
            Parameters.Add("Id", gateway.ID);
            Parameters.Add("Name", gateway.Name);
            Parameters.Add("Address", gateway.Address);
            // Some parameter names differ from the DTO's: Default is sent as IsDefault, and
            // CallbackURL as CallbackUrl.
            Parameters.Add("IsDefault", gateway.Default);
            Parameters.Add("CallbackUrl", gateway.CallbackURL);
            Parameters.Add("SessionReliability", gateway.SessionReliability);
            Parameters.Add("RequestTicketTwoSTA", gateway.RequestTicketTwoSTA);
            Parameters.Add("SecureTicketAuthorityUrls", gateway.SecureTicketAuthorityURLs);
            // Logon and SmartCardFallback are sent as their ToString text, while the other values
            // are passed as the DTO holds them.
            Parameters.Add("Logon", gateway.Logon.ToString());
            Parameters.Add("SmartCardFallback", gateway.SmartCardFallback.ToString());
            Parameters.Add("IPAddress", gateway.IPAddress);
        }
    }
}
