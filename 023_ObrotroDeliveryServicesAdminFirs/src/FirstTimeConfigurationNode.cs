using System;
using System.Windows.Controls;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using Cursor = System.Windows.Forms.Cursor;
using UserControl = System.Windows.Controls.UserControl;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode
{
    /// <summary>
    /// First Time Configuration scope node.
    /// </summary>
    [PluggableScopeNode]
    public class FirstTimeConfigurationNode : PluggableScopeNodeBase
    {
        #region Overriden Methods

        /// <summary>
        /// Initializes this plugin.
        /// </summary>
        public override void Initialize()
        {
            Logger.TraceInfo("Initializing FirstTimeConfigurationNode");

            // The BL types below are registered as container singletons, so every resolve in this
            // container shares one instance.
            IoC.RegisterType<JoinClusterViewModel>();
            // register BL classes so that only one parameter is needed for the constructor
            IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IConfigurationReplicationBL, ConfigurationReplicationBL>(new ContainerControlledLifetimeManager());

            // disable create and properties.  these are enabled when the the screen is set to the ConfigurationWizardSummaryScreen
            EnabledStandardVerbs = StandardVerbs.Refresh;

            DisplayName = Resources.FirstTimeConfigurationNodeDisplayName;

            // Attach event handler for "New Cluster Deployment"

            EventAggregator.GetEvent<NewClusterDeploymentEvent>()
                .Subscribe(OnNewClusterDeployment, ThreadOption.PublisherThread, false);

            // Attach event handler for "Join Existing Cluster Deployment"

            EventAggregator.GetEvent<JoinClusterDeploymentEvent>()
                .Subscribe(OnJoinClusterDeployment, ThreadOption.PublisherThread, false);

            // Registration happens after the event subscriptions, so the node is wired up before
            // it can be navigated to.
            Navigator.Register(this);
        }

        /// <summary>
        /// Gets the user control used in the result pane.
        /// </summary>
        /// <param name="view">The form view.</param>
        /// <param name="requestingPluginName">Name of the requesting plugin.</param>
        public override UserControl GetViewControl(FormView view, string requestingPluginName)
        {
            Logger.TraceInfo("GetViewControl FirstTime");

            // The welcome screen is returned only to the root plugin while in scope-node mode;
            // every other request gets null.
            if (AdminConsoleRegistry.AdminConsoleRootNodeName.Equals(requestingPluginName) && Mode == OperationMode.FirstUse)
            {
                // do not include these "configuration wizard" views when in snapin view

                var wizardControl = new WelcomeScreen();
                wizardControl.Initialize(view);
                return wizardControl;
            }

            return null; // Do not create a new plugin user control
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Called when the a joining cluster deployment is opting.
        /// </summary>
        /// <param name="args">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnJoinClusterDeployment(EventArgs args)
        {
            Logger.TraceInfo("JoinClusterDeployment Clicked");

            bool dialogClosed = false;
            // A server that is already configured skips the dialog and goes straight to the bypass
            // path.
            if (IsAlreadyConfigured())
            {
                BypassFirstTimeConfiguration();
                return;
            }

            String msgText = string.Empty;
            String authorizerHostname = string.Empty;
            // One controller is shared across every dialog in the retry loop, so each pass reads
            // the latest JoinResponse.
            var controller = new ClusterJoinController();
            // The dialog is shown again only after InvalidConnectionDetail. Joined, any other
            // status, or Cancel ends the loop.
            do
            {
                using (var dlg = new MMCDialogHost<JoinClusterDialog, JoinClusterViewModel>())
                {
                    dlg.ViewModel.WindowTitle = Resources.JoinExistingCluster_Dialog_TitleText;
                    dlg.ViewModel.Controller = controller;
                    // done to retain error message and input cross dialogs
                    if (!String.IsNullOrEmpty(msgText))
                    {
                        dlg.ViewModel.InfoMessageText = msgText;
                        dlg.ViewModel.AuthorizerHostname = authorizerHostname;
                    }
                    if (SnapIn.Console.ShowDialog(dlg) == DialogResult.OK)
                    {
                        switch (dlg.ViewModel.Controller.JoinResponse.Status)
                        {
                            case ClusterJoinStatus.AuthPasscodeMismatch:
                                msgText = dlg.ViewModel.Controller.JoinResponse.StatusMessage;
                                authorizerHostname = dlg.ViewModel.AuthorizerHostname;
                                break;
                            case ClusterJoinStatus.Success:
                                Logger.TraceInfo("FirstTimeConfiguration.OnJoinClusterDeployment: Join completed successfully");
                                dialogClosed = true;
                                var args1 = new SetupCompleteEventArgs (AdminConsoleServices.FirstTimeConfigurationServiceName);
                                // Only Joined publishes SetupCompleteEvent; failures end the loop
                                // without signalling completion.
                                EventAggregator.GetEvent<SetupCompleteEvent>().Publish(args1);
                                break;
                            default:
                                dialogClosed = true;
                                break;
                        }
                    }
                    else
                    {
                        // cancel was clicked so we're done
                        dialogClosed = true;
                    }
                }
            } while (!dialogClosed);
        }

        /// <summary>
        /// Handles the <see cref="NewClusterDeploymentEvent"/>
        /// </summary>
        /// <param name="args">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnNewClusterDeployment(EventArgs args)
        {
            Logger.TraceInfo("NewClusterDeployment Clicked");
            if (IsAlreadyConfigured())
            {
                BypassFirstTimeConfiguration();
                return;
            }
            WizardController = new FTUWizardController();

            // Display Wizard
            if (ShowWizard(Resources.NewClusterDialog_TitleText) == DialogResult.OK)
            {
                // If there has been an error then stay in the wizard
                if (((FTUWizardController)WizardController).HasError)
                {
                    Logger.TraceError("NewClusterDeployment Failed");
                    return;
                }

                Logger.TraceInfo("NewClusterDeployment Completed");
                // This path publishes null arguments, whereas the join path passes
                // FirstTimeConfiguration as the source.
                EventAggregator.GetEvent<SetupCompleteEvent>().Publish(null);
            }
        }



        /// <summary>
        /// Checks if is already a configured deployment.
        /// </summary>
        /// <returns><c>true</c> if already a configured deployment; otherwise, <c>false</c>.</returns>
        private static bool IsAlreadyConfigured()
        {
            Logger.TraceInfo("FirstTimeConfigurationNode.IsAlreadyConfigured");

            var utilitiesBL = IoC.Resolve<IUtilitiesBL>();
            return utilitiesBL.IsSiteConfigured();
        }

        /// <summary>
        /// Displays the read only wizard with a message about being part of an existing deployment.
        /// </summary>
        private void BypassFirstTimeConfiguration()
        {
            Logger.TraceInfo("FirstTimeConfigurationNode.BypassFirstTimeConfiguration");

            MessageBoxProvider.Show(Resources.WelcomeScreen_Message_PartOfAnExistingDeployment);
            // The wait cursor covers the publish and refresh, and it is restored to the default
            // afterwards.
            Cursor.Current = Cursors.WaitCursor;
            // Sort Of onsetup complete but as this plugin is shown via an event, a cleaner way 
            // would be to refresh the plugin tree to automatically navigate to ScopeNode being 
            // loaded
            IAsyncResult result = SnapIn.BeginInvoke(new Action<object>(_ =>
            {
                var args = new SetupCompleteEventArgs(AdminConsoleServices.FirstTimeConfigurationServiceName);
                EventAggregator.GetEvent<SetupCompleteEvent>().Publish(args);
            }), this);
            SnapIn.EndInvoke(result);

            // Refresh the plugin tree to automatically navigate to ScopeNode being loaded
            Refresh();
            Cursor.Current = Cursors.Default;
        }
        #endregion
    }
}
