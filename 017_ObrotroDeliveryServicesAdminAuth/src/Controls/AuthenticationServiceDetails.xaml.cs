/*
 * Code-behind for a WPF control that only builds its XAML-defined content in the constructor and
 * adds no further behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Authentication.Controls
{
    public partial class AuthenticationServiceDetails
    {
        public AuthenticationServiceDetails()
        {
            InitializeComponent();
        }
    }
}
