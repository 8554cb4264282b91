/*
 * Lists the protocols deployed on the authentication service at one site id and virtual path.
 * SetResult passes the returned objects to ProtocolsParser.Parse, which sorts them by display
 * order. When the results are null or fail HasResult, it stores an empty list instead.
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
    public class GetProtocolsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetProtocolsCommand(IISSiteDetails authLocation)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSProtocolsDeployed"; }
        }

        public IList<AuthenticationProtocol> Protocols { get; set; }

        public void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            // ToArray never returns null, so Parse's null branch is not reached from here and
            // Protocols is non-null after this line.
            Protocols = results != null && results.HasResult() ? ProtocolsParser.Parse(results.ToArray()) : new List<AuthenticationProtocol>();
        }
    }
}
