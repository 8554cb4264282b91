/*
 * Removes the external beacon that the manage-beacons view model currently has selected,
 * delegating the removal itself to that view model.
 */
namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.Commands
{
    #region Includes

    using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    #endregion

    /// <summary>
    /// Remove External Beacon Command implementation
    /// </summary>
    public class RemoveBeaconCommand : RemoveCommand<BeaconDTO>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="viewModel">View Model that contains the value to pass.</param>
        public RemoveBeaconCommand(IAddEditRemoveListViewModel<BeaconDTO> viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// The parameter is ignored; the beacon to remove comes from SelectedExternalBeacon
        /// instead.
        /// </summary>
        public override void Execute(object parameter)
        {
            Logger.TraceInfo("RemoveBeaconCommand.Execute");

            // The cast throws InvalidCastException unless the constructor received a
            // ManageBeaconViewModel, so this command works only with that view model.
            var beaconsManageVM = ((ManageBeaconViewModel)this.ViewModel);
            beaconsManageVM.RemoveExternalBeacon(beaconsManageVM.SelectedExternalBeacon);
        }
    }
}
