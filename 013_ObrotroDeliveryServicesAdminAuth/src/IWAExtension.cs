/*
 * Reports status warnings for an authentication scope node when Integrated Windows Authentication
 * is switched on but its Windows server role is missing. InitializeExtension has to run first,
 * because it stores the scope node and resolves the event aggregator. GetStatusMessages then reads
 * the node's context as the site summary and asks IWAFeature two things: whether the protocol is
 * deployed and enabled, and whether the Windows feature is installed. The action list comes back
 * empty, and the data, column and refresh hooks add nothing.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension
{
    [PluggableScopeNodeExtension]
    public class IWAExtension: IPluggableScopeNodeExtension, IAuthenticationExtension
    {
        public const string IWAFeatureId = IWAFeature.FeatureId;

        private PluggableScopeNodeBase authScopeNode;
        
        // Provides access to Composite event aggregator
        public IEventAggregator EventAggregator { get; private set; }

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            // The cast throws InvalidCastException if the host passes a node whose ScopeNode is
            // not a PluggableScopeNodeBase.
            authScopeNode = (PluggableScopeNodeBase) scopeNode.ScopeNode;

            // Initialize event aggregator
            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            var ioActions = new List<ActionsPaneItemWrapper>();
            return ioActions;
        }

        public void InitializeExtensionData()
        {
        }

        public List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            return null;
        }

        public void RefreshExtension(AsyncStatus status)
        {
        }

        /// <summary>
        /// Reads Context on every access, so it follows the node's current summary. It fails if
        /// InitializeExtension has not run, or if the context is not an AuthenticationSiteSummary.
        /// </summary>
        private AuthenticationSiteSummary AuthSummary
        {
            get { return (AuthenticationSiteSummary)authScopeNode.Context; }
        }

        public IList<StatusMessage> GetStatusMessages()
        {
            var returnMessages = new List<StatusMessage>();

            var authDeployedProtocols = AuthSummary.Protocols;
            // Returns false for a null protocol list, and looks only at the first protocol whose
            // FeatureClassId matches.
            var iwaDeployed = IWAFeature.IsDeployedAndEnabled(authDeployedProtocols);

            // For example, IWA deployed and enabled with "Web-Windows-Auth" not installed gives
            // one warning. If the protocol is disabled, the list stays empty and the Windows
            // feature query is skipped.
            if (iwaDeployed && !IWAFeature.IsServerRoleEnabled())
            {
                returnMessages.Add(new StatusMessage() { StatusType = StatusType.Warning, Text = Properties.Resources.WindowsServerRoleNotDeployed});
            }
                
            return returnMessages;
        }

  

    }
}
