/*
 * Code-behind of the appliances wizard page. It registers the page under its page id, and one
 * constructor also binds a ClusterNodesViewModel as its DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// The add-gateway wizard's appliances page.
    /// </summary>
    public partial class ClusterNodes : WizardPageBase
    {
        /// <summary>
        /// This hides the base class's PageId and is the id passed to the base constructor.
        /// </summary>
        public new const string PageId = "GatewayClusterNodesPage";

        public ClusterNodes() : base(PageId)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the markup is loaded before the view model
        /// is attached.
        /// </summary>
        public ClusterNodes(ClusterNodesViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
        }
    }
}
