/*
 * Code-behind for a WPF control with no logic beyond loading its XAML-defined content in the
 * constructor.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Authentication.Controls
{
    /// <summary>
    /// Interaction logic for NoAuthenticationServicesControl.xaml
    /// </summary>
    public partial class NoAuthenticationServicesControl
    {
        public NoAuthenticationServicesControl()
        {
            InitializeComponent();
        }
    }
}
