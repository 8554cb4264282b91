/*
 * A scope-node extension that plugs in through its attribute but adds nothing to the console: no
 * actions, no columns and no status messages. InitializeExtension resolves the authentication
 * business logic and the event aggregator from the IoC container. Until the host calls it, both
 * members stay null.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.MireTorExtension
{
    [PluggableScopeNodeExtension]
    public class MireTorAuthenticationExtension : IPluggableScopeNodeExtension, IAuthenticationExtension
    {
        private IAuthenticationBL AuthenticationBL;
        public IEventAggregator EventAggregator { get; private set; }

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            // Returns an empty list, not null, so a caller can enumerate the actions directly.
            return new List<ActionsPaneItemWrapper>() { };
        }

        public void InitializeExtensionData()
        {
        }

        public List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            // Unlike the other getters here, this one returns null rather than an empty list, so a
            // caller must check for null before using the columns.
            return null;
        }

        public void RefreshExtension(AsyncStatus status)
        {
        }

        public IList<StatusMessage> GetStatusMessages()
        {
            // A new empty list is built on each call, so callers never share one instance.
            var statusMessages = new List<StatusMessage>();
            return statusMessages;
        }
    }
}
