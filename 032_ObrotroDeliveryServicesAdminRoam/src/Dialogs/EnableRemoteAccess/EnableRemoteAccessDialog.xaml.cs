/*
 * Code-behind for an OK/Cancel dialog hosting EnableRemoteAccessDialogViewModel.
 * InitializeViewModel must run before the window's Dispatcher is handed over, because ViewModel
 * must exist to receive it.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.EnableRemoteAccess
{
    /// <summary>
    /// Interaction logic for EnableRemoteAccessDialog.xaml
    /// </summary>
    public partial class EnableRemoteAccessDialog : MMCOkCancelDialog<EnableRemoteAccessDialogViewModel>
    {
        public EnableRemoteAccessDialog()
        {
            InitializeComponent();
            InitializeViewModel();
            ViewModel.Dispatcher = Dispatcher;
        }
    }
}
