/*
 * Code-behind for the app shortcuts dialog. It builds the controls and sets up the view model,
 * then gives the view model the window's Dispatcher so that loading and closing can be run on the
 * UI thread.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;


namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts
{
    /// <summary>
    /// Interaction logic for ManageAppShortcutsDialog.xaml
    /// </summary>
    public partial class ManageAppShortcutsDialog
    {
        public ManageAppShortcutsDialog()
        {
            InitializeComponent();
            InitializeViewModel();

            ViewModel.Dispatcher = this.Dispatcher;
        }
    }
}
