/*
 * Form view for the authentication node that tracks the selected authentication protocol and
 * offers one action that flips its enabled state. Context holds that protocol. InitializeViewData
 * seeds it from the shared view model, and the method-changed event replaces it afterwards.
 * GetViewActions builds an Enable or a Disable entry from the protocol's current state, and
 * OnEnableSelectedProtocol sends the inverted flag to the business layer for the site held by the
 * owning node. AuthenticationBL stays null until InitializeView has run.
 */
#region Namespace imports

using System.Collections.Generic;

using Obrotro.DeliveryServices.Admin.Authentication.Events;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Properties;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

using Microsoft.ManagementConsole;

#endregion

namespace Obrotro.DeliveryServices.Admin.Authentication
{
    /// <summary>
    /// Represents the typed form view description for the <see cref="AuthenticationNode"/> node.
    /// </summary>
    public class AuthenticationFormView : PluggableScopeNodeViewBase
    {
        public const string EnableProtocolId = "EnableProtocol";

        #region Properties

        private IAuthenticationBL AuthenticationBL { get; set; }
        /// <summary>
        /// Reads through to the owning node's current site summary. The cast throws if the view is
        /// attached to a scope node of another type.
        /// </summary>
        private AuthenticationSiteSummary AuthSiteSummary
        {
            get
            {
                return ((AuthenticationNode)ScopeNode).AuthenticationSiteSummary;
            }
        }

        #endregion

        #region Base overrides

        protected override void InitializeView()
        {
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
            EventAggregator.GetEvent<AuthenticationMethodChangedNotificationEvent>().Subscribe(OnAuthenticationMethodChanged);
        }

        protected override void InitializeViewData()
        {
            var authViewModel = IoC.Resolve<AuthenticationViewModel>();

            // AuthenticationNode registers the view model with a container-controlled lifetime, so
            // this reads the same selection as the rest of the module. With no selection, Context
            // becomes null.
            Context = authViewModel.SelectedProtocol == null ? null : authViewModel.SelectedProtocol.Protocol;
        }

        private void OnAuthenticationMethodChanged(AuthenticationProtocol protocol)
        {
            Context = protocol;
        }

        #endregion

        #region Actions pane overrides

        protected override IList<ActionsPaneItemWrapper> GetViewActions()
        {
            // A null context returns null rather than an empty list.
            if (Context == null)
            {
                Logger.TraceInfo("Authentication Method changed to null");
                return null;
            }

            var selectedProtocol = (AuthenticationProtocol)Context;

            SetContextActionsDisplayName(selectedProtocol.DisplayName);

            // Both branches share EnableProtocolId and the same handler; only the label and
            // tooltip differ. For example, an enabled protocol gets the Disable text and tooltip.
            var actions = new List<ActionsPaneItemWrapper>
                {
                    selectedProtocol.Enabled ? ScopeNodeActionHelper.CreateAction(EnableProtocolId, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Disable_Protocol, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Disable_Protocol_Tooltip, this, OnEnableSelectedProtocol) :
                    ScopeNodeActionHelper.CreateAction(EnableProtocolId, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Enable_Protocol, Resources.AuthenticationNode_PopulateAuthenticationSiteActions_Enable_Protocol_Tooltip, this, OnEnableSelectedProtocol)
                };
            return actions;
        }

        private void OnEnableSelectedProtocol(object sender, SyncActionEventArgs e)
        {
            var protocol = (AuthenticationProtocol) Context;
            // Passes the negation of the current flag, so a protocol with Enabled true is sent
            // false. The target site is the owning node's summary, not anything stored in this
            // view.
            AuthenticationBL.UpdateProtocolEnabled(AuthSiteSummary.IISSiteDetails, protocol.ProtocolChoice, !protocol.Enabled);
        }

        #endregion
    }
}
