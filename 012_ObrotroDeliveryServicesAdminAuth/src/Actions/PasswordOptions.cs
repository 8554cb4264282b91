/*
 * Actions pane handler for the change-password behaviour of the node's site. It follows the same
 * path as the domains action but hosts a PasswordOptionsViewModel. HandleAction needs the business
 * logic, reuses its cached model or loads one, and passes the model to the dialog. After OK it
 * calls Refresh so the node and other listeners get a reloaded model.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using System;
using Obrotro.DeliveryServices.Admin.Presentation;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    public class PasswordOptions : ActionHandlerBase
    {
        public const string ActionId = "ManagePasswordOptions";

        public PasswordOptions(AuthenticationNode authenticationScopeNode) :
            base(authenticationScopeNode)
        {
        }

        public override ActionsPaneItemWrapper CreateItem(string insertRelativeToId, bool insertBefore, object tag)
        {
            return ScopeNodeActionHelper.CreateAction(ActionId, Properties.Resources.PasswordOptions_ManagePWOptions_ActionName, Properties.Resources.Update_the_change_password_behaviour, insertRelativeToId, insertBefore, tag, HandleAction);
        }

        public override void HandleAction(object sender, SyncActionEventArgs e)
        {

            // A missing business-logic object is logged as an error and the action does nothing
            // else; no dialog is shown.
            if (ExplicitCommonBL == null)
            {
                Logger.TraceError(Properties.Resources.ActionHandler_No_ExplicitBL);
                return;
            }

            // The model is loaded through the site's IIS details only when nothing is cached yet,
            // so repeated clicks reuse the same model until a Refresh replaces it.
            var model = ExplicitCommonBL.DataModel ??
                        ExplicitCommonBL.RefreshExplicitDataModel(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails);

            // The host is disposed when the block exits, after the modal dialog has closed.
            using (var host =
                new MMCDialogHost<PasswordOptionsFormControl, PasswordOptionsViewModel>())
            {
                host.ViewModel.WindowTitle = Properties.Resources.Manage_Password_Options;
                host.ViewModel.SetExplicitCommonModel(model);
                // Only a DialogResult of OK leads to Refresh; any other result leaves the cached
                // model as it was.
                if (AuthenticationScopeNode.SnapIn.Console.ShowDialog(host) == DialogResult.OK)
                {
                    Refresh();
                }
            }
        }
    }
}
