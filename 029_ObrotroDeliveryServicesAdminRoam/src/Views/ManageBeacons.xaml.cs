/*
 * Code-behind for the manage-beacons dialog: it loads the XAML, then creates a
 * ManageBeaconViewModel that is handed the window's Dispatcher.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.Views
{
    /// <summary>
    /// Interaction logic for ManageBeacons.xaml
    /// </summary>
    public partial class ManageBeacons : MMCOkCancelDialog<ManageBeaconViewModel>
    {
        public ManageBeacons()
        {
            Logger.TraceInfo("Initializing ManageBeacons XAML");

            // The initializer below sets Dispatcher only after the view model's constructor has
            // loaded the beacons, so that first load runs directly on this thread, and later
            // changes are marshalled through the window's Dispatcher.
            InitializeComponent();

            // UI part
            ViewModel = new ManageBeaconViewModel()
                            {
                                Dispatcher = Dispatcher
                            };
        }
    }
}
