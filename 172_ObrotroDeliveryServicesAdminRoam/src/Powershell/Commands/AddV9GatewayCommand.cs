/*
 * Names the Add-DSGlobalV9Gateway command and sends eleven gateway values, with the same parameter
 * names and sources the V10 command uses.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddV9GatewayCommand : PowerShellCommandNoResultBase
    {
        public AddV9GatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Add-DSGlobalV9Gateway";
            Parameters.Add("Id", gateway.ID);
            Parameters.Add("Name", gateway.Name);
            Parameters.Add("Address", gateway.Address);
            // Default is sent as IsDefault, and CallbackURL as CallbackUrl, so the parameter names
            // do not match the DTO property names exactly.
            Parameters.Add("IsDefault", gateway.Default);
            Parameters.Add("CallbackUrl", gateway.CallbackURL);
            Parameters.Add("SessionReliability", gateway.SessionReliability);
            Parameters.Add("RequestTicketTwoSTA", gateway.RequestTicketTwoSTA);
            Parameters.Add("SecureTicketAuthorityUrls", gateway.SecureTicketAuthorityURLs);
            // Logon and SmartCardFallback are converted with ToString; every other value is passed
            // as the DTO holds it.
            Parameters.Add("Logon", gateway.Logon.ToString());
            Parameters.Add("SmartCardFallback", gateway.SmartCardFallback.ToString());
            Parameters.Add("IPAddress", gateway.IPAddress);
        }
    }
}
