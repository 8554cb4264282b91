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
        /// Nudges the height by one pixel and back on every property change, so the window refreshes
        /// its layout without changing size.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ViewModel.View.Window.Height += 1;
            ViewModel.View.Window.Height -= 1;
        }
    }
}
