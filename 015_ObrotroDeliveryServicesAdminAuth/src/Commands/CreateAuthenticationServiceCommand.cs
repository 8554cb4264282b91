/*
 * Wraps the Install-DSAuthenticationService call. The constructor copies the fields of a
 * CreateAuthenticationSiteInfo into named parameters, and CommandText supplies the command name
 * that goes with them. SetResult discards the returned objects, so this command exposes no output
 * after the install runs.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    /// <summary>
    /// Install a new authentication service
    /// </summary>
    [Localizable(false)]
    public class CreateAuthenticationServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The argument and its IISSiteDetails must both be non-null, because FriendlyName, Id and
        /// VirtualPath are read here during construction. Each value is added under the command's
        /// parameter name, such as InstallFeatures under FeaturesToInstall.
        /// </summary>
        public CreateAuthenticationServiceCommand(CreateAuthenticationSiteInfo createAuthenticationSiteInfo)
        {
            CreateAuthenticationSiteInfo = createAuthenticationSiteInfo;
            Parameters.Add("FriendlyName", CreateAuthenticationSiteInfo.IISSiteDetails.FriendlyName);
            Parameters.Add("SiteId", CreateAuthenticationSiteInfo.IISSiteDetails.Id);
            Parameters.Add("VirtualPath", CreateAuthenticationSiteInfo.IISSiteDetails.VirtualPath);
            Parameters.Add("HostBaseUrl", CreateAuthenticationSiteInfo.HostBaseUrl);
            Parameters.Add("AllowedAudienceUrl", CreateAuthenticationSiteInfo.AllowedAudienceUrl);
            Parameters.Add("UseHttps", CreateAuthenticationSiteInfo.UseHttps);
            Parameters.Add("FeaturesToInstall", CreateAuthenticationSiteInfo.InstallFeatures);
            Parameters.Add("WebFeaturesToDeploy", CreateAuthenticationSiteInfo.DeployWebFeatures);
            Parameters.Add("AuthFeaturesToDeploy", CreateAuthenticationSiteInfo.DeployAuthFeatures);
        }

        /// <summary>
        /// Holds the input the parameters were built from. Assigning a different object later does
        /// not change the parameter entries the constructor already added.
        /// </summary>
        protected CreateAuthenticationSiteInfo CreateAuthenticationSiteInfo { get; set; }

        public string CommandText
        {
            get { return "Install-DSAuthenticationService"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
