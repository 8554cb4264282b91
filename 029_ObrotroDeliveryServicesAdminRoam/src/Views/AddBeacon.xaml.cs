/*
 * Code-behind for the add-beacon dialog: once the XAML is loaded, it gives the dialog a new
 * AddEditBeaconViewModel and, unlike ManageBeacons, assigns no Dispatcher.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.Views
{
    /// <summary>
    /// Interaction logic for AddBeacon.xaml
    /// </summary>
    public partial class AddBeacon : MMCOkCancelDialog<AddEditBeaconViewModel>
    {
        public AddBeacon()
        {
            InitializeComponent();

            Logger.TraceInfo("Initializing Add Beacon");

            //Initialize the ViewModel
            ViewModel = new AddEditBeaconViewModel();
        }
    }
}
