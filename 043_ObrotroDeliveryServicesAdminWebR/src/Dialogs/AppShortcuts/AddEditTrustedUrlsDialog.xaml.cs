/*
 * Code-behind for the dialog that adds or edits one trusted URL; it builds the XAML-defined
 * controls and then calls InitializeViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts
{
    /// <summary>
    /// Interaction logic for AddEditTrustedUrlsDialog.xaml
    /// </summary>
    public partial class AddEditTrustedUrlsDialog
    {
        public AddEditTrustedUrlsDialog()
        {      
            InitializeComponent();

            InitializeViewModel();
        }
    }
}
