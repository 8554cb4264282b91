/*
 * Bare WPF user control whose constructor just loads its XAML, so every visible part is defined in
 * markup.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controls
{
    /// <summary>
    /// Interaction logic for SilentAuthenticationControl.xaml
    /// </summary>
    public partial class SilentAuthenticationControl : UserControl
    {
        public SilentAuthenticationControl()
        {
            // Any code touching named child elements must follow this call.
            InitializeComponent();
        }
    }
}
