/*
 * Wraps Update-DSGenericApplications for one store service. The constructor turns the GoToMeeting,
 * GoToWebinar and GoToTraining settings into an enabled flag and delivery option for each, and
 * SetResult ignores the command's output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateGenericApplicationsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateGenericApplicationsCommand(IISSiteDetails storeSiteDetails, GenericApplicationsOptions genericApplicationsOptions)
        {            
            BuildParameters(storeSiteDetails, genericApplicationsOptions);
        }

        private void BuildParameters(IISSiteDetails storeSiteDetails, GenericApplicationsOptions genericApplicationOptions)
        {
            // The store service is identified by IIS site id and virtual path.
            Parameters.Add("StoreServiceSiteId", storeSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);

            Parameters.Add("GoToMeetingEnabled", genericApplicationOptions.GoToMeeting.Enabled);
            // The delivery option is sent as its enum member name. That is the same form
            // GetStoreServicesSummary parses back with Enum.Parse, so values read from a summary
            // can be written back unchanged.
            Parameters.Add("GoToMeetingDeliveryOption", genericApplicationOptions.GoToMeeting.DeliveryOption.ToString());

            Parameters.Add("GoToWebinarEnabled", genericApplicationOptions.GoToWebinar.Enabled);
            Parameters.Add("GoToWebinarDeliveryOption", genericApplicationOptions.GoToWebinar.DeliveryOption.ToString());

            Parameters.Add("GoToTrainingEnabled", genericApplicationOptions.GoToTraining.Enabled);
            Parameters.Add("GoToTrainingDeliveryOption", genericApplicationOptions.GoToTraining.DeliveryOption.ToString());
        }

        public string CommandText
        {
            get { return "Update-DSGenericApplications"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
