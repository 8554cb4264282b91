/*
 * Plugs into an authentication scope node to report the state of the ObrotroCredentialWallet
 * Windows service and to refresh the explicit data model. InitializeExtension must run first: it
 * registers ExplicitCommonBL as one container-owned instance, resolves it, and keeps the node as
 * an AuthenticationNode. RefreshExtension depends on both of these. GetStatusMessages looks up the
 * service through ServiceController and adds an error when the service exists but is not running.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension
{
    [PluggableScopeNodeExtension]
    public class ExplicitCommonExtension : IPluggableScopeNodeExtension, IAuthenticationExtension
    {
        private const string ExplicitCommonFeatureId = "1420ef00-af55-48d3-85b9-80f2ba52403c";
        private const string CredentialWalletServiceName = "ObrotroCredentialWallet";

        private IExplicitCommonBL ExplicitCommonBL;

        #region IPluggableScopeNodeExtension Members

        public void InitializeExtension(IPluggableScopeNode scopeNode)
        {
            // ContainerControlledLifetimeManager makes the container hand out one shared
            // ExplicitCommonBL for every later resolve of IExplicitCommonBL.
            IoC.RegisterType<IExplicitCommonBL, ExplicitCommonBL>(new ContainerControlledLifetimeManager());
            ExplicitCommonBL = IoC.Resolve<IExplicitCommonBL>();
            // The as cast yields null when the node is not an AuthenticationNode.
            AuthenticationScopeNode = scopeNode as AuthenticationNode;
        }

        private AuthenticationNode AuthenticationScopeNode { get; set; }

        public void InitializeExtensionData()
        {
        }

        public List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            return null;
        }

        public void RefreshExtension(AsyncStatus notUsed)
        {
            // Without a site summary there is no IIS site to refresh, so nothing is done.
            if(AuthenticationScopeNode.AuthenticationSiteSummary != null)
            {
                ExplicitCommonBL.RefreshExplicitDataModel(AuthenticationScopeNode.AuthenticationSiteSummary.IISSiteDetails);
            }
        }

        public IList<ActionsPaneItemWrapper> GetExtensionActions()
        {
            return null;
        }

        public IList<StatusMessage> GetStatusMessages()
        {
            var statusMessages = new List<StatusMessage>();

            var credWalletService = GetCredentialWalletService();

            // No message is added when the service is not installed (null) or is running. Any
            // other status, such as stopped or paused, reports an error.
            if(credWalletService != null && credWalletService.Status != ServiceControllerStatus.Running)
            {
                statusMessages.Add(new StatusMessage
                {
                    StatusType = StatusType.Error,
                    Text = Properties.Resources.CredentialWalletNotRunning
                });
            }

            return statusMessages;
        }

        private static ServiceController GetService(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            // Names are matched ordinally and case-insensitively. Each non-matching controller is
            // disposed as the loop passes it, while the match is returned undisposed and becomes
            // the caller's to release.
            foreach (var service in ServiceController.GetServices())
            {
                if (string.Equals(service.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return service;
                }

                service.Dispose();
            }

            // Null means no installed service has that name.
            return null;
        }

        /// <summary>
        /// Returns the CredWalletService if an entry can be found in the services list, otherwise null.
        /// </summary>
        public static ServiceController GetCredentialWalletService()
        {
            return GetService(CredentialWalletServiceName);
        }
        #endregion


    }

}
