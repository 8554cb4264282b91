/*
 * Changes which protocol features are deployed on the authentication service at a site id and
 * virtual path. Five feature-name lists are sent: auth and web features to retract, features to
 * install, and web and auth features to deploy. The command's returned protocol list is parsed and
 * sorted, or replaced by an empty list when there is none.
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
    public class UpdateProtocolsDeployedCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateProtocolsDeployedCommand(
            IISSiteDetails authLocation, 
            IList<string> authFeaturesToRetract,
            IList<string> webFeaturesToRetract,
            IList<string> featuresToInstall,
            IList<string> webFeaturesToDeploy,
            IList<string> authFeaturesToDeploy)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            // The retract lists are sent as AuthClassToRetract and WebClassToRetract. The three
            // deploy-side lists use the same parameter names that
            // CreateAuthenticationServiceCommand sends.
            Parameters.Add("AuthClassToRetract", authFeaturesToRetract);
            Parameters.Add("WebClassToRetract", webFeaturesToRetract);
            Parameters.Add("FeaturesToInstall", featuresToInstall);
            Parameters.Add("WebFeaturesToDeploy", webFeaturesToDeploy);
            Parameters.Add("AuthFeaturesToDeploy", authFeaturesToDeploy);
        }

        public string CommandText
        {
            get { return "Update-DSProtocolsDeployed"; }
        }

        public IList<AuthenticationProtocol> Protocols { get; set; }

        public void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            // ToArray is never null, so Parse returns a list here, and Protocols is non-null after
            // SetResult.
            Protocols = results != null && results.HasResult() ? ProtocolsParser.Parse(results.ToArray()) : new List<AuthenticationProtocol>();
        }
    }
}
