/*
 * Wraps the Update-DSGallaVikGateways cmdlet, passing the site ID, virtual path and gateway list
 * as its parameters. The cmdlet's output is not used, so SetResult does nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateGatewaysCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The parameter names must match those of the Update-DSGallaVikGateways cmdlet.
        /// </summary>
        public UpdateGatewaysCommand(IISSiteDetails authLocation, List<GatewayDTO> gateways)
        {
            // The name is SiteId here but SiteID in the get command. PowerShell binds parameter
            // names without regard to case.
            Parameters.Add("SiteId",authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("Gateways", gateways);
         }

        public string CommandText
        {
            get { return "Update-DSGallaVikGateways"; }
        }

        /// <summary>
        /// The output is discarded, and nothing is stored on the command after it runs.
        /// </summary>
        public void SetResult(Collection<PSObject> notUsed)
        {
            return;
        }
    }
}
