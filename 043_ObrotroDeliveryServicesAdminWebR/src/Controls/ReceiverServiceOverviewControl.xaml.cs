/*
 * Code-behind for a user control that adds no behaviour in code; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for ReceiverServiceOverviewControl.xaml
    /// </summary>
    public partial class ReceiverServiceOverviewControl : UserControl
    {
        public ReceiverServiceOverviewControl()
        {
            InitializeComponent();
        }
    }
}
