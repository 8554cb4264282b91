/*
 * Code-behind for a WPF user control whose layout lives entirely in its XAML; the class adds no
 * logic beyond loading it.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Controls
{
    /// <summary>
    /// Interaction logic for AuthMethodsListControl.xaml
    /// </summary>
    public partial class AuthMethodsListControl
    {
        public AuthMethodsListControl()
        {
            InitializeComponent();
        }
    }
}
