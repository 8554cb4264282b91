/*
 * Code-behind for the change store control; it builds the XAML-defined controls and then calls
 * InitializeViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.ChangeStore
{
    /// <summary>
    /// Interaction logic for ChangeStoreControl.xaml
    /// </summary>
    public partial class ChangeStoreControl
    {
        public ChangeStoreControl()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
