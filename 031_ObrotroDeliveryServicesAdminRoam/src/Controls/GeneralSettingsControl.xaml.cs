/*
 * WPF user control with no code of its own; its whole visual tree is declared in XAML.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controls
{
    /// <summary>
    /// Interaction logic for GeneralSettingsControl.xaml
    /// </summary>
    public partial class GeneralSettingsControl : UserControl
    {
        public GeneralSettingsControl()
        {
            // Builds the declared elements when the control is created.
            InitializeComponent();
        }
    }
}
