/*
 * Code-behind for the change-hostname dialog, an MMC OK/Cancel dialog whose view model is
 * ChangeHostnameViewModel.
 */
#region Using Directives

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.ChangeHostname
{
    public partial class ChangeHostnameDialog : MMCOkCancelDialog<ChangeHostnameViewModel>
    {
        public ChangeHostnameDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
