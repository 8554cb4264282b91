/*
 * Code-behind that only constructs a WPF user control; layout, bindings and any handlers live in
 * the matching XAML file.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controls
{
    /// <summary>
    /// Interaction logic for SecureTicketAuthorityControl.xaml
    /// </summary>
    public partial class SecureTicketAuthorityControl : UserControl
    {
        public SecureTicketAuthorityControl()
        {
            // Parses the markup and attaches its elements to this instance.
            InitializeComponent();
        }
    }
}
