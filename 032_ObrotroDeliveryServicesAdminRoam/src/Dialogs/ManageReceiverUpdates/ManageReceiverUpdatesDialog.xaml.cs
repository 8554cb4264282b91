using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.ManageReceiverUpdates
{
    /// <summary>
    /// Interaction logic for ManageReceiverUpdatesDialog.xaml
    /// </summary>
    public partial class ManageReceiverUpdatesDialog : MMCOkCancelDialog<ManageReceiverUpdatesViewModel>
    {
        public ManageReceiverUpdatesDialog()
        {
            InitializeComponent();
            InitializeViewModel();
            ViewModel.PropertyChanged += this.OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Adds one pixel to the height on every property change, so the window grows slowly for as
        /// long as the dialog is open.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ViewModel.View.Window.Height += 1;
        }
    }
}
