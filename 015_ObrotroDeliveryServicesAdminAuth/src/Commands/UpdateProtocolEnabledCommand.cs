/*
 * Turns one protocol on or off on the authentication service at a site id and virtual path; the
 * protocol is named by its choice string. The protocol list the command returns is read back
 * through ProtocolsParser.Parse and sorted by display order.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateProtocolEnabledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateProtocolEnabledCommand(IISSiteDetails authLocation, string protocolChoice, bool enabled)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("ProtocolChoice", protocolChoice);
            Parameters.Add("Enabled", enabled);
        }

        public string CommandText
        {
            get { return "Update-DSProtocolEnabled"; }
        }

        public IList<AuthenticationProtocol> Protocols { get; set; }

        public void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            // Falls back to an empty list when results are null or fail HasResult, so Protocols is
            // never null after this call.
            Protocols = results != null && results.HasResult() ? ProtocolsParser.Parse(results.ToArray()) : new List<AuthenticationProtocol>();
        }
    }
}
