using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Obrotro AG Basic ViewExtension
    /// </summary>
    [PluggableScopeNodeViewExtension]
    public class GallaVikViewExtension : IPluggableScopeNodeViewExtension
    {
        private const string GallaVikProtocolChoice = "GallaVik";

        // Scope node that this view extension applies to
        AuthenticationNode AuthenticationScopeNode;

        // Actions.
        ManageDomains ManageDomainsActionHandler;
        StartCredentialWalletService StartCredentialWalletHandler;
        ConfigureDelegatedAuthentication ConfigureDelegatedAuthenticationHandler;

        // Singleton view model object for Authentication model
        AuthenticationViewModel AuthViewModel;

        public void InitializeViewExtension(IPluggableScopeNodeView scopeNodeView)
        {
            Logger.TraceInfo("Called GallaVikViewExtension InitializeViewExtension");

            // Any view other than AuthenticationFormView leaves the node null, and the handlers
            // below are still built with that null node.
            AuthenticationScopeNode = (null != scopeNodeView) && (scopeNodeView is AuthenticationFormView) ? (AuthenticationNode)scopeNodeView.PluggableScopeNode : null;

            // Get the singleton authentication view model
            AuthViewModel = IoC.Resolve<AuthenticationViewModel>();

            ManageDomainsActionHandler = new ManageDomains(AuthenticationScopeNode);
            StartCredentialWalletHandler = new StartCredentialWalletService(AuthenticationScopeNode);
            ConfigureDelegatedAuthenticationHandler = new ConfigureDelegatedAuthentication(AuthenticationScopeNode);
        }

        public IList<ActionsPaneItemWrapper> GetViewExtensionActions()
        {
            Logger.TraceInfo("Called GallaVikViewExtension get actions");

            // Returns null rather than an empty list when the protocol is not the selected,
            // enabled one.
            if (!IsGallaVikSelectedAndEnabled())
            {
                return null;
            }

            // Each item is inserted before "EnableProtocol", and the ManageDomains item is added
            // without a null check, unlike the two that follow.
            var actions = new List<ActionsPaneItemWrapper>
                              {
                                  ManageDomainsActionHandler.CreateItem("EnableProtocol", true, null),
                              };

            var walletAction = StartCredentialWalletHandler.CreateItem("EnableProtocol", true, null);
            if (null != walletAction)
            {
                actions.Add(walletAction);
            }

            var configureDelegatedAuthenticationAction = ConfigureDelegatedAuthenticationHandler.CreateItem("EnableProtocol", true, null);
            if (null != configureDelegatedAuthenticationAction)
            {
                actions.Add(configureDelegatedAuthenticationAction);
            }

            return actions;
        }

        /// <summary>
        /// Gets the extension specific items that appear in the overview panel
        /// </summary>
        /// <returns></returns>
        public IList<KeyValueListItem> GetExtensionOverviewItems()
        {
            // No overview items for Obrotro AG Basic
            return null;
        }

        /// <summary>
        /// Returns true iff the Obrotro AG Basic protocol is selected and enabled.
        /// </summary>
        /// <returns>True iff the Obrotro AG Basic protocol is selected and enabled.</returns>
        bool IsGallaVikSelectedAndEnabled()
        {
            // Each link in the chain is checked for null; the protocol choice is compared ignoring
            // case.
            return null != AuthViewModel && null != AuthViewModel.SelectedProtocol &&
                   null != AuthViewModel.SelectedProtocol.Protocol &&
                   String.Compare(AuthViewModel.SelectedProtocol.Protocol.ProtocolChoice, GallaVikProtocolChoice,
                                  StringComparison.OrdinalIgnoreCase) == 0 &&
                   AuthViewModel.SelectedProtocol.IsEnabled;
        }
    }
    // ReSharper restore InconsistentNaming
}
