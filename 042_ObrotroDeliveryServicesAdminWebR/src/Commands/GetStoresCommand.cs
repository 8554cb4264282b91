/*
 * Lists stores by running a command with no parameters and recording the BaseUrl and FriendlyName
 * of each returned object. SiteSummary is reused as the record type, so only StoreUrl and
 * StoreFriendlyName are filled. The site, certificate and access fields keep their defaults.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class GetStoresCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The list is owned by the instance and returned as it is by SiteSummaries. Entries from
        /// repeated SetResult calls accumulate.
        /// </summary>
        private readonly List<SiteSummary> siteSummaries = new List<SiteSummary>();

        public string CommandText
        {
            get
            {
                return "Get-DSStores";
            }
        }

        public List<SiteSummary> SiteSummaries
        {
            get
            {
                return this.siteSummaries;
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            foreach (var psObject in results)
            {
                this.AddStoreDetails(psObject);
            }
        }

        private void AddStoreDetails(PSObject psObject)
        {
            var storeSummary = new SiteSummary()
                                   {
                                       StoreUrl = PowerShellObjectUtils.GetStringMemberValue(psObject, "BaseUrl"),
                                       StoreFriendlyName = PowerShellObjectUtils.GetStringMemberValue(psObject, "FriendlyName")
                                   };
            this.siteSummaries.Add(storeSummary);
        }
    }
}
