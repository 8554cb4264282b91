/*
 * Actions pane handler that offers to start the credential wallet Windows service. CreateItem
 * returns null, so no pane item appears, while the service is running. HandleAction checks the
 * status again and calls Start, then waits up to two minutes for Running. It logs a timeout or any
 * other failure, and calls Refresh whether or not the start succeeded.
 */
using System;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    using Obrotro.DeliveryServices.Admin.Presentation;

    using Microsoft.ManagementConsole;


    public class StartCredentialWalletService : ActionHandlerBase
    {
        public const string ActionId = "StartCredentialWallet";

        public StartCredentialWalletService(AuthenticationNode authenticationScopeNode) :
            base(authenticationScopeNode)
        {
        }

        public override ActionsPaneItemWrapper CreateItem(string insertRelativeToId, bool insertBefore, object tag)
        {
            var walletSvc = ExplicitCommonExtension.GetCredentialWalletService();
            // A null service still produces the item; only a service whose status is Running
            // suppresses it.
            if (walletSvc != null && walletSvc.Status == ServiceControllerStatus.Running)
                return null;

            return ScopeNodeActionHelper.CreateAction(ActionId, Properties.Resources.Start_Credential_Wallet_Service, Properties.Resources.Start_Credential_Wallet_Service_tooltip, insertRelativeToId, insertBefore, tag, HandleAction);
        }

        public override void HandleAction(object sender, SyncActionEventArgs e)
        {
            var walletSvc = ExplicitCommonExtension.GetCredentialWalletService();
            // The status may have changed since the item was built, so it is read again. A null or
            // already running service makes this a no-op, and Refresh is not called.
            if (walletSvc == null || walletSvc.Status == ServiceControllerStatus.Running)
                return;

            var timeout = TimeSpan.FromMinutes(2);
            try
            {
                walletSvc.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException if Running is not
                // reached within the two minutes; the first catch turns that into a warning.
                walletSvc.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Logger.TraceWarning(String.Format(Properties.Resources.Failed_to_start_the_Credential_Wallet_within_the_timeout_Format, walletSvc.ServiceName, timeout));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, Properties.Resources.Failed_to_start_the_Credential_Wallet);
            }
            // Runs after success, timeout or failure alike, so the view reloads from the service's
            // actual state.
            Refresh();

        }
    }
}
