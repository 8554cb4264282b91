/*
 * Asks for the token issuer URL of the authentication service at a given site id and virtual path.
 * SetResult keeps the TokenIssuerUrl member of the first result in Url, or null when the command
 * returns nothing.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthenticationTokenIssuerUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAuthenticationTokenIssuerUrlCommand(IISSiteDetails authLocation)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSAuthenticationTokenIssuerUrl"; }
        }

        public string Url { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                // Cleared so that a URL from an earlier run does not survive an empty result.
                Url = null;
                return;
            }

            var firstResult = results[0];

            Url = firstResult.GetStringMemberValue("TokenIssuerUrl");
        }
    }
}
