/*
 * WPF user control whose content and behavior come entirely from its paired XAML markup; the class
 * adds no logic.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controls
{
    /// <summary>
    /// Interaction logic for ClusterNodesControl.xaml
    /// </summary>
    public partial class ClusterNodesControl : UserControl
    {
        public ClusterNodesControl()
        {
            // Loads that markup, and named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
