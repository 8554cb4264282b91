namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.Commands
{
    #region Includes

    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.Views;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Edit External Beacon Command implementation.
    /// </summary>
    public class EditBeaconCommand : EditCommandBase<BeaconDTO>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="viewModel">View Model that contains the value to pass.</param>
        public EditBeaconCommand(IAddEditRemoveListViewModel<BeaconDTO> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditBeaconCommand.Execute");
            // The view model must be a ManageBeaconViewModel or the cast throws.
            var beaconsManageVM = ((ManageBeaconViewModel)this.ViewModel);
            IList<BeaconDTO> beaconCollection = beaconsManageVM.ExternalBeacons;

            using (var mmcHost = new MMCDialogHost<AddBeacon, AddEditBeaconViewModel>())
            {
                // Set the title.
                mmcHost.ViewModel.WindowTitle = Properties.Resources.AddEditExternalBeacon_EditTitle;

                // Set the example that will be added on the help line.
                mmcHost.ViewModel.HelpText = Properties.Resources.AddEditExternalBeacon_ExampleAddress;

                // Create a list of other beacons.
                mmcHost.ViewModel.UrlList = new List<string>();

                // Add the list of existing beacons to the ViewModel.
                mmcHost.ViewModel.UrlList.AddRange(
                        beaconCollection.Select(
                            ((elem) => elem.Address)));

                // set the selected item.
                mmcHost.ViewModel.Beacon = beaconsManageVM.SelectedExternalBeacon;

                // The original address is kept so the dialog can tell the beacon's own address
                // apart from other entries in UrlList, which still contains it.
                // SelectedExternalBeacon must not be null here.
                mmcHost.ViewModel.OriginalBeaconAddress = beaconsManageVM.SelectedExternalBeacon.Address;

                // Show the modal dialog, if its accepted, update the beacons.
                if (mmcHost.ShowDialog() == DialogResult.OK)
                {
                    // The update runs only when the dialog returns OK.
                    beaconsManageVM.UpdateExternalBeacon(mmcHost.ViewModel.Beacon);
                }
            }
        }
    }
}
