/*
 * WPF user control with no code-behind logic; its constructor only loads the layout declared in
 * XAML.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    public partial class ClusterMemberListControl : UserControl
    {
        public ClusterMemberListControl()
        {
            InitializeComponent();
        }
    }
}
