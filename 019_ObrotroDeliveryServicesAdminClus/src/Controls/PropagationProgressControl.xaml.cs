/*
 * Code-behind for a WPF user control whose constructor only loads the layout from its XAML.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for PropagationProgressControl.xaml
    /// </summary>
    public partial class PropagationProgressControl : UserControl
    {
        public PropagationProgressControl()
        {
            InitializeComponent();
        }
    }
}
