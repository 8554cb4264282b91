/*
 * Builds the command that installs a receiver site from a CreateSiteInfo. It maps the site
 * details, host URL, HTTPS flag and store URL onto named parameters. The parameters are filled
 * once, in the constructor, and SetResult reads nothing from the output.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class CreateSiteCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public CreateSiteCommand(CreateSiteInfo createSiteInfo)
        {
            // This must be assigned before BuildParameters runs, because that method reads every
            // value from it. If CreateSiteInfo or its IISSiteDetails is null, the constructor
            // throws.
            this.CreateSiteInfo = createSiteInfo;
            this.BuildParameters();
        }

        protected CreateSiteInfo CreateSiteInfo { get; set; }

        public string CommandText
        {
            get { return "Install-DSWebReceiver"; }
        }

        private void BuildParameters()
        {
            this.Parameters.Add("FriendlyName", this.CreateSiteInfo.IISSiteDetails.FriendlyName);
            this.Parameters.Add("SiteId", this.CreateSiteInfo.IISSiteDetails.Id);
            this.Parameters.Add("VirtualPath", this.CreateSiteInfo.IISSiteDetails.VirtualPath);
            this.Parameters.Add("HostBaseUrl", this.CreateSiteInfo.HostBaseUrl);
            this.Parameters.Add("UseHttps", this.CreateSiteInfo.UseHttps);
            this.Parameters.Add("StoreUrl", this.CreateSiteInfo.StoreUrl);
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
