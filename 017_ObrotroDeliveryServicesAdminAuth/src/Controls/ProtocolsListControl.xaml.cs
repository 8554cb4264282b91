/*
 * Code-behind for a WPF control; its constructor only calls InitializeComponent to build the
 * elements declared in XAML, and the class adds no other behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.ListControls;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Controls
{
    /// <summary>
    /// Interaction logic for ProtocolsListControl.xaml
    /// </summary>
    public partial class ProtocolsListControl
    {
        public ProtocolsListControl()
        {
            InitializeComponent();
        }
    }
}
