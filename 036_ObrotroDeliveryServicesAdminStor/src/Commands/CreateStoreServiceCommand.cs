/*
 * Gathers what Install-DSStoreService needs to create a store service from one CreateStoreInfo:
 * the IIS site's name, id and path, one farm's settings, and the store's URLs and HTTPS flag. The
 * CreateStoreInfo is kept in a protected property so subclasses can reach it, and the cmdlet's
 * results are ignored.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class CreateStoreServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public CreateStoreServiceCommand(CreateStoreInfo createStoreInfo)
        {
            CreateStoreInfo = createStoreInfo;

            // Parameters to pass to DS Powershell to create the site.
            Parameters.Add("FriendlyName", CreateStoreInfo.IISSiteDetails.FriendlyName);
            Parameters.Add("SiteId", CreateStoreInfo.IISSiteDetails.Id);
            Parameters.Add("VirtualPath", CreateStoreInfo.IISSiteDetails.VirtualPath);
            // Only Farms[0] is sent, so a Farmset with several farms installs with the first one
            // alone, and nothing checks beforehand that the list holds a farm.
            var farmSettings = CreateStoreInfo.Farmset.Farms[0];
            Parameters.Add("FarmName", farmSettings.FarmName);
            // Servers is passed to the cmdlet as an array, not as the collection itself.
            Parameters.Add("Servers", farmSettings.Servers.ToArray());
            Parameters.Add("TransportType", farmSettings.TransportType);
            Parameters.Add("ServicePort", farmSettings.Port);
            Parameters.Add("SSLRelayPort", farmSettings.SSLRelayPort);
            Parameters.Add("HostBaseUrl", CreateStoreInfo.HostBaseUrl);
            Parameters.Add("AllowedAudienceUrl", CreateStoreInfo.AllowedAudienceUrl);
            Parameters.Add("UseHttps", CreateStoreInfo.UseHttps);
            Parameters.Add("FarmType", farmSettings.FarmType);
            Parameters.Add("LoadBalance", farmSettings.LoadBalance);
        }

        protected CreateStoreInfo CreateStoreInfo { get; set; }

        public string CommandText
        {
            get { return "Install-DSStoreService"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
