/*
 * Actions pane handler that opens the trusted-domains dialog for the node's site. CreateItem
 * registers the pane entry with HandleAction as its callback. HandleAction takes the cached
 * explicit data model, loading it first if none exists, and gives it to a DomainsFormViewModel
 * hosted in an MMC dialog. It calls Refresh only when the dialog closes with OK.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    using Obrotro.DeliveryServices.Admin.Presentation;

    public class ManageDomains : ActionHandlerBase
    {
        public const string ActionId = "ManageDomains";

        public ManageDomains(AuthenticationNode authenticationScopeNode) :
            base(authenticationScopeNode)
        {
        }

        public override ActionsPaneItemWrapper CreateItem(string insertRelativeToId, bool insertBefore, object tag)
        {
            return ScopeNodeActionHelper.CreateAction(ActionId, Properties.Resources.ManageDomains_ConfigTrustedDomains_ActionName, Properties.Resources.Manage_Domains_Tooltip, insertRelativeToId, insertBefore, tag, HandleAction);
        }

        public override void HandleAction(object sender, SyncActionEventArgs e)
        {
            // Without the business logic there is no model to show, so the action only logs and
            // returns.
            if (ExplicitCommonBL == null)
            {
                Logger.TraceError(Properties.Resources.ActionHandler_No_ExplicitBL);
                return;
            }

            // The cached model is reused. RefreshExplicitDataModel runs only when DataModel is
            // null, and it both returns the loaded model and stores it in DataModel.
            var model = ExplicitCommonBL.DataModel ??
                        ExplicitCommonBL.RefreshExplicitDataModel(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails);

            using (var host =
                new MMCDialogHost<DomainsControl, DomainsFormViewModel>())
            {
                host.ViewModel.WindowTitle = Properties.Resources.Manage_Domains;
                host.ViewModel.SetExplicitCommonModel(model);

                // OK is followed by Refresh, which reloads the model and publishes
                // ExtensionChangedEvent; Cancel skips both.
                if (AuthenticationScopeNode.SnapIn.Console.ShowDialog(host) == System.Windows.Forms.DialogResult.OK)
                {
                    Refresh();
                }
            }

        }
    }    
}
