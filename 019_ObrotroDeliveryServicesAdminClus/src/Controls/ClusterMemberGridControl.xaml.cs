/*
 * Code-behind for a WPF user control whose constructor only builds the layout from its XAML.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for ClusterMemberGridControl.xaml
    /// </summary>
    public partial class ClusterMemberGridControl : UserControl
    {
        public ClusterMemberGridControl()
        {
            InitializeComponent();
        }
        
    }
}
