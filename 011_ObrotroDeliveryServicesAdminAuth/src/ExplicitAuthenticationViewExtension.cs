/*
 * Adds actions to an authentication scope node's view when the explicit forms protocol is selected
 * and enabled. The host calls InitializeViewExtension with the view. That call captures the
 * authentication node, resolves the shared view model from the container and builds three action
 * handlers around the node. Each call to GetViewExtensionActions checks the view model again and
 * returns the handlers' items, or null when the protocol check fails. No overview items are
 * supplied.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitAuthenticationExtension
{
    [PluggableScopeNodeViewExtension]
    public class ExplicitAuthenticationViewExtension : IPluggableScopeNodeViewExtension
    {
        private const string ExplicitProtocolChoice = "ExplicitForms";
        private AuthenticationNode AuthenticationScopeNode;

        private ManageDomains ManageDomainsActionHandler;

        private PasswordOptions PasswordOptionsActionHandler;

        private StartCredentialWalletService StartCredentialWalletHandler;

        private AuthenticationViewModel AuthViewModel;

        public void InitializeViewExtension(IPluggableScopeNodeView scopeNodeView)
        {
            Logger.TraceInfo("Called ExplicitAuthenticationViewExtension InitializeViewExtension");
            // The node is null when the view is null or is not an AuthenticationFormView, and the
            // handlers below are still built with that null node.
            AuthenticationScopeNode = scopeNodeView != null && scopeNodeView is AuthenticationFormView ? (AuthenticationNode)scopeNodeView.PluggableScopeNode : null;
            AuthViewModel = IoC.Resolve<AuthenticationViewModel>();
            ManageDomainsActionHandler = new ManageDomains(AuthenticationScopeNode);
            PasswordOptionsActionHandler = new PasswordOptions(AuthenticationScopeNode);
            StartCredentialWalletHandler = new StartCredentialWalletService(AuthenticationScopeNode);
        }

        public IList<ActionsPaneItemWrapper> GetViewExtensionActions()
        {
            Logger.TraceInfo("Called ExplicitAuthenticationViewExtension get actions");

            // If InitializeViewExtension has not run, AuthViewModel is null, so the check fails
            // and null is returned rather than an empty list.
            if (!this.IsExplicitSelectedAndEnabled())
            {
                return null;
            }
            
            List<ActionsPaneItemWrapper> items = new List<ActionsPaneItemWrapper>();

            items.Add(ManageDomainsActionHandler.CreateItem("EnableProtocol", true, null));
            items.Add(PasswordOptionsActionHandler.CreateItem("EnableProtocol", true, null));
            // Only this item is null-checked; the other two are added exactly as their handlers
            // return them.
            ActionsPaneItemWrapper startCredentialItem = StartCredentialWalletHandler.CreateItem("EnableProtocol", true, null);
            if (startCredentialItem != null)
            {
                items.Add(startCredentialItem);
            }

            return items;
        }

        public IList<KeyValueListItem> GetExtensionOverviewItems()
        {
            return null;
        }

        private bool IsExplicitSelectedAndEnabled()
        {
            // The choice comparison ignores case, so "explicitforms" matches. A null
            // ProtocolChoice compares unequal, so the method returns false.
            return AuthViewModel != null && 
                   AuthViewModel.SelectedProtocol != null &&
                   AuthViewModel.SelectedProtocol.Protocol != null &&
                   string.Compare(AuthViewModel.SelectedProtocol.Protocol.ProtocolChoice, ExplicitProtocolChoice, true) == 0 &&
                   AuthViewModel.SelectedProtocol.IsEnabled;
        }
    }
}
