/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for ClusterNodeControl.xaml
    /// </summary>
    public partial class ClusterNodeControl : UserControl
    {
        public ClusterNodeControl()
        {
            InitializeComponent();
        }
    }
}
