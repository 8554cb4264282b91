/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML markup through
 * InitializeComponent when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Obrotro.DeliveryServices.Admin.Common.Controls
{
    /// <summary>
    /// Interaction logic for ServerAddressControl.xaml
    /// </summary>
    public partial class ServerAddressControl : UserControl
    {
        public ServerAddressControl()
        {
            this.InitializeComponent();
        }
    }
}
