/*
 * Code-behind for a WPF user control that only loads its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for ClusterDetailsControl.xaml
    /// </summary>
    public partial class ClusterDetailsControl : UserControl
    {
        public ClusterDetailsControl()
        {
            InitializeComponent();
        }
    }
}
