/*
 * Code-behind for the HTML5 configuration dialog; it builds the XAML-defined controls and then
 * calls InitializeViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.ConfigureHTML5
{
    /// <summary>
    /// Interaction logic for ConfigureHTML5Dialog.xaml
    /// </summary>
    public partial class ConfigureHTML5Dialog
    {
        public ConfigureHTML5Dialog()
        {            
            InitializeComponent();

            InitializeViewModel();
        }
    }
}
