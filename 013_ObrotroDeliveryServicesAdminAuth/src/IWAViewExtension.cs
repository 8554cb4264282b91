/*
 * Extends the authentication form view for Integrated Windows Authentication.
 * InitializeViewExtension keeps the scope node only when the view is an AuthenticationFormView,
 * then resolves the authentication view model and business layer from the IoC container.
 * GetViewExtensionActions consults the view model's selected protocol each time it is called.
 * Refresh announces changes by publishing ExtensionChangedEvent through the event aggregator.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using System;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension
{
    [PluggableScopeNodeViewExtensionAttribute]
    public class IWAViewExtension : IPluggableScopeNodeViewExtension
    {
        private const string ActionId = "EnableWindowsServerRole";

        private AuthenticationNode AuthenticationScopeNode;
        private IAuthenticationBL AuthenticationBL;
        
        private AuthenticationViewModel AuthViewModel;

        public void InitializeViewExtension(IPluggableScopeNodeView scopeNodeView)
        {
            Logger.TraceInfo("Called IWAViewExtension InitializeViewExtension");
            // For any other view type the node stays null. The cast throws if an
            // AuthenticationFormView carries a node that is not an AuthenticationNode.
            AuthenticationScopeNode = (scopeNodeView != null && scopeNodeView is AuthenticationFormView ? (AuthenticationNode)scopeNodeView.PluggableScopeNode : null);

            // SelectedProtocol is read from this instance on every later call, so a selection made
            // after initialization is still seen.
            AuthViewModel = IoC.Resolve<AuthenticationViewModel>();
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();

        }

        public IList<ActionsPaneItemWrapper> GetViewExtensionActions()
        {
            // Returns null when IWA is not the selected, enabled protocol, and an empty list
            // otherwise. For example, selecting a disabled IWA protocol gives null.
            if (!IsIntegratedWindowsSelectedAndEnabled())
            {
                return null;
            }

            var actions = new List<ActionsPaneItemWrapper>();

            return actions;
        }

        public IList<KeyValueListItem> GetExtensionOverviewItems()
        {
            return null;
        }
        
        private bool IsIntegratedWindowsSelectedAndEnabled()
        {
            if (AuthViewModel != null && AuthViewModel.SelectedProtocol != null)
            {
                // Traced only when a selection exists, so the format arguments never dereference a
                // null protocol.
                Trace.WriteLine(string.Format("IsIntegratedWindowsSelectedAndEnabled: Selected {0} Enabled {1}", IWAFeature.IsIntegratedWindowsProtocol(AuthViewModel.SelectedProtocol.Protocol), AuthViewModel.SelectedProtocol.IsEnabled));
            }

            // A null view model or no selection yields false. Matching is by FeatureClassId,
            // compared case-insensitively against the IWA feature id.
            return AuthViewModel != null && AuthViewModel.SelectedProtocol != null &&
                   IWAFeature.IsIntegratedWindowsProtocol(AuthViewModel.SelectedProtocol.Protocol) &&
                   AuthViewModel.SelectedProtocol.IsEnabled;
        }

       

        private static void Refresh()
        {
            try
            {
                var events = IoC.Resolve<IEventAggregator>();
                // Publishes with an empty EventArgs. Failures to resolve the aggregator or to
                // publish are logged and swallowed, so the caller is never interrupted.
                events.GetEvent<ExtensionChangedEvent>().Publish(new EventArgs());
            }
            catch (Exception exc)
            {
                Logger.TraceError(string.Format(Resources.Failed_to_publish_ExtensionChangedEvent, exc));
            }
        }
    }

}
