/*
 * Adds an actions-pane entry that switches the authentication site between requiring a password
 * and fully delegating credential validation. CreateItem offers the entry only after the shared
 * business-logic object has a data model, loading one if none is cached. HandleAction seeds a
 * modal dialog from the model's PasswordRequired flag. On OK it writes back only a changed value,
 * then calls the base Refresh to reload the model and notify listeners.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Dialogs.ConfigureDelegatedAuthentication;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Actions
{
    // ReSharper disable InconsistentNaming
    public class ConfigureDelegatedAuthentication : ActionHandlerBase
    {
        public const string ActionId = "ConfigureDelegatedAuthentication";

        public ConfigureDelegatedAuthentication(AuthenticationNode authenticationScopeNode) : base(authenticationScopeNode)
        {
        }

        public override ActionsPaneItemWrapper CreateItem(string insertRelativeToId, bool insertBefore, object tag)
        {
            if (GallaVikBL == null)
            {
                Logger.TraceError(Resources.ActionHandler_No_GallaVikBL);
                return null;
            }

            // A cached model is reused; otherwise RefreshDataModel runs the data-model command and
            // also caches the result for HandleAction. A null result means no model is available,
            // so no entry is offered.
            var dataModel = GallaVikBL.DataModel ?? GallaVikBL.RefreshDataModel(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails);
            if (dataModel == null)
            {
                return null;
            }

            return ScopeNodeActionHelper.CreateAction(ActionId, Resources.Configure_Delegated_Authentication,
                Resources.Configure_Delegated_Authentication_Tooltip, insertRelativeToId, insertBefore, tag,
                HandleAction);
        }

        public override void HandleAction(object sender, Microsoft.ManagementConsole.SyncActionEventArgs e)
        {
            // The dialog's starting state comes from the cached model, so without one there is
            // nothing to show.
            if (GallaVikBL.DataModel == null)
            {
                Logger.TraceError(Resources.ActionHandler_No_GallaVikBL);
                return;
            }

            using (var hostDialog = new MMCDialogHost<ConfigureDelegatedAuthenticationDialog, ConfigureDelegatedAuthenticationViewModel>())
            {
                var dialog = hostDialog.ViewModel;
                dialog.WindowTitle = Resources.Configure_Delegated_Authentication;

                var originalPasswordRequired = GallaVikBL.DataModel.PasswordRequired;
                // The dialog setting is the inverse of the flag: PasswordRequired true shows
                // FullyDelegateCredentialValidation false.
                dialog.FullyDelegateCredentialValidation = !originalPasswordRequired;

                if (AuthenticationScopeNode.SnapIn.Console.ShowDialog(hostDialog) == DialogResult.OK)
                {
                    var newPasswordRequired = !dialog.FullyDelegateCredentialValidation;
                    // Pressing OK without changing anything skips the command and the refresh.
                    if (newPasswordRequired != originalPasswordRequired)
                    {
                        // Update the IsPasswordRequired flag
                        GallaVikBL.SetPasswordRequired(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails, newPasswordRequired);
                        // Reloads the model so the next dialog reflects the new flag, and
                        // publishes ExtensionChangedEvent so views update.
                        Refresh();
                    }
                }
            }
        }
    }
}
