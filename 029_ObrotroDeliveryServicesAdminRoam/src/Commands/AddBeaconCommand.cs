namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.Commands
{
    #region Includes

    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.Views;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Add Beacon command implementation
    /// </summary>
    public class AddBeaconCommand : AddCommandBase<BeaconDTO>
    {
        public AddBeaconCommand(IAddEditRemoveListViewModel<BeaconDTO> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddBeaconCommand.Execute");

            using (var mmcHost = new MMCDialogHost<AddBeacon, AddEditBeaconViewModel>())
            {
                // Initialize the viewmodel to an empty.
                mmcHost.ViewModel.BeaconAddress = string.Empty;

                // Set the title.
                mmcHost.ViewModel.WindowTitle = Properties.Resources.AddEditExternalBeacon_AddTitle;

                // Set the backup.
                mmcHost.ViewModel.OriginalBeaconAddress = string.Empty;

                // Create a list of other beacons.
                mmcHost.ViewModel.UrlList = new List<string>();

                // Set the example that will be added on the help line.
                mmcHost.ViewModel.HelpText = Properties.Resources.AddEditExternalBeacon_ExampleAddress;

                // Add the list of existing beacons to the ViewModel.
                var beaconsManageVM = ((ManageBeaconViewModel)this.ViewModel);
                // The existing external addresses are handed to the dialog, presumably so it can
                // reject one that is already present; the view model must be a
                // ManageBeaconViewModel or this cast throws.
                IList<BeaconDTO> beaconCollection = beaconsManageVM.ExternalBeacons;

                mmcHost.ViewModel.UrlList.AddRange(
                        beaconCollection.Select(
                            ((elem) => elem.Address)));

                // Display the Beacon dialog.
                if (mmcHost.ShowDialog() == DialogResult.OK)
                {
                    // We'll add the one the user set here.
                    beaconsManageVM.AddExternalBeacon(mmcHost.ViewModel.Beacon);
                }
            }
        }
    }
}
