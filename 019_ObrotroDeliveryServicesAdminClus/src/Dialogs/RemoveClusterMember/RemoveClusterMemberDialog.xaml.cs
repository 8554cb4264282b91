/*
 * Code-behind for the remove-cluster-member dialog, an MMC OK/Cancel dialog whose view model is
 * RemoveClusterMemberViewModel.
 */
#region Using Directives

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.RemoveClusterMember
{
    public partial class RemoveClusterMemberDialog : MMCOkCancelDialog<RemoveClusterMemberViewModel>
    {
        public RemoveClusterMemberDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
