/*
 * Adds a cluster management node to an MMC snap-in and drives its member and configuration
 * actions. Initialize registers the dialog view models and the cluster business-logic services in
 * the IoC container, resolves the shared instances, attaches the form view and subscribes to
 * aggregator events. Each action opens a modal MMC dialog host and, when the dialog returns OK,
 * calls Refresh, which reloads cluster details through ClusterController. Service-change events
 * replace the node's Context with the event payload and pass it, with the current base URL, to the
 * container-wide ClusterViewModel. Menu-driven and post-upgrade propagation both go through
 * DoPropagate and differ only in their dialog titles.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Obrotro.DeliveryServices.Admin.Cluster.Model;
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.ChangeHostname;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.PropagateConfiguration;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.RemoveClusterMember;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Controls;
    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Presentation.Events;
    using Microsoft.Practices.Unity;
    using Properties;

    /// <summary>
    /// The attribute marks the class as a pluggable scope node; Initialize must run before any
    /// action, event handler or Refresh, because it sets the fields and properties they read.
    /// </summary>
    [PluggableScopeNode]
    public class ClusterNode : PluggableScopeNodeBase
    {
        /// <summary>
        /// Identifiers passed to ScopeNodeActionHelper when the actions pane items are built;
        /// ClusterNodeSeparatorId names the separator between the member actions and the
        /// synchronize action.
        /// </summary>
        public const String RemoveMemberId = "RemoveMember";
        public const String AddMemberId = "AddMember";
        public const String PropagateConfigurationId = "PropagateConfiguration";
        public const String ClusterNodeSeparatorId = "ClusterNodeSeparator";
        public const String ChangeBaseURLId = "ChangeBaseURL";

        /// <summary>
        /// Set in Initialize and resolved again in WarnIfClusterMemberUpgradeNeeded; because the
        /// interface is registered with a container-controlled lifetime, both resolves return the
        /// same instance.
        /// </summary>
        private IClusterConfigurationBL clusterConfigurationBL;

        /// <summary>
        /// Captured once in Initialize and never re-read, so the hostname shown in the synchronize
        /// prompt is the one known at startup.
        /// </summary>
        private ServerInfo localServer;

        /// <summary>
        /// Casts whatever OnServiceChanged last stored in Context; a payload of another type makes
        /// the cast throw, and a null Context yields null.
        /// </summary>
        protected ClusterNodeSummary ClusterSummary
        {
            get { return (ClusterNodeSummary)Context; }
        }

        /// <summary>
        /// Resolved from the container with a container-controlled lifetime, so every resolve of
        /// ClusterViewModel returns this same instance.
        /// </summary>
        private ClusterViewModel ViewModel { get; set; }

        public override void Initialize()
        {
            Logger.TraceInfo("Initializing ClusterNode");

            IoC.RegisterType<AddClusterMemberViewModel>();
            IoC.RegisterType<PropagateConfigurationViewModel>();
            IoC.RegisterType<PropagationProgressViewModel>();
            IoC.RegisterType<RemoveClusterMemberViewModel>();
            // The dialog view models above use Unity's default lifetime and get a new instance per
            // resolve, while this view model and the two BL services are single instances per
            // container.
            IoC.RegisterType<ClusterViewModel>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IConfigurationReplicationBL, ConfigurationReplicationBL>(new ContainerControlledLifetimeManager());

            // The resolves must follow the registrations: Unity cannot build an interface such as
            // IClusterConfigurationBL without the mapping registered just above.
            this.clusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
            UtilitiesBl = IoC.Resolve<IUtilitiesBL>();
            localServer = UtilitiesBl.LocalServer;
            ViewModel = IoC.Resolve<ClusterViewModel>();

            // Print is the only standard MMC verb enabled on this node.
            EnabledStandardVerbs = StandardVerbs.Print;
            DisplayName = Resources.ClusterNodeDisplayName;

            PluginDescription = Resources.FullModeBtn_DescriptionText;
            PluginIconSource = this.GetIconSource();
            AttachTypedFormViewDescription<MMCViewHost<ClusterOverviewControl>, ClusterFormView>(Resources.Cluster_Service_Node);

            // The filter lets only events for the cluster reach OnServiceChanged; the handler runs
            // on the publishing thread, and passing false keeps only a weak reference to this
            // node.
            this.EventAggregator.GetEvent<ServiceChangedNotificationEvent>()
                                     .Subscribe(this.OnServiceChanged, ThreadOption.PublisherThread, false, (args) => AdminConsoleServices.IsForCluster(args));
            this.EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Subscribe(this.OnConsolePropertyChanged);
            // No filter is given, so every published propagation-check event runs
            // OnRequiresPropagationCheck.
            this.EventAggregator.GetEvent<RequiresPropagationCheckEvent>()
                       .Subscribe(this.OnRequiresPropagationCheck, ThreadOption.PublisherThread, false);
            // Icon setup uses the SnapIn image lists, so it comes after the container and view
            // setup in this method.
            this.SetupIcon();

            // Registration lets Navigator.ShowNode locate this node by PluginName, as
            // WarnIfClusterMemberUpgradeNeeded does.
            Navigator.Register(this);
        }

        /// <summary>
        /// Null until Initialize assigns it; OnServiceChanged reads it to fetch the base URL.
        /// </summary>
        protected IUtilitiesBL UtilitiesBl
        {
            get; set;
        }

        /// <summary>
        /// Initial load and every later Refresh use the same ClusterController call.
        /// </summary>
        public override void InitializeData()
        {
            Logger.TraceInfo("Initializing ClusteNode Data");
            ClusterController.RefreshClusterDetails();
        }

        /// <summary>
        /// The action handlers call this with a null status after a dialog returns OK.
        /// </summary>
        public override void Refresh(AsyncStatus status)
        {
            Logger.TraceInfo("Refreshing ClusteNode Data");
            ClusterController.RefreshClusterDetails();
        }

        public override System.Collections.Generic.IList<Presentation.ActionsPaneItemWrapper> GetActions()
        {
            Logger.TraceInfo("GetActions Context Not Null");
            return PopulateClusterActions();
        }

        /// <summary>
        /// The member count is read each time the pane is built, so the items follow the current
        /// cluster size. With 3 members the list is Add, Remove, separator, Synchronize, Change
        /// hostname; with 1 or 0 members it is Add, Change hostname.
        /// </summary>
        private System.Collections.Generic.List<Presentation.ActionsPaneItemWrapper> PopulateClusterActions()
        {
            Logger.TraceInfo("Getting ClusterNode Actions");
            System.Collections.Generic.List<Presentation.ActionsPaneItemWrapper> actions;
            if (this.clusterConfigurationBL.GetClusterMembersCount() > 1)
            {
                actions = new System.Collections.Generic.List<Presentation.ActionsPaneItemWrapper>
                {
                    ScopeNodeActionHelper.CreateAction(ClusterNode.AddMemberId, Resources.ClusterNode_Actions_Add_Member, Resources.ClusterNode_Actions_Add_Member_Tooltip, this, this.OnAddMemberClicked),
                    ScopeNodeActionHelper.CreateAction(ClusterNode.RemoveMemberId, Resources.ClusterNode_Actions_Remove_Member, Resources.ClusterNode_Actions_Remove_Member_Tooltip, this, this.OnRemoveMemberClicked),
                    ScopeNodeActionHelper.CreateActionSeparator(ClusterNodeSeparatorId),
                    ScopeNodeActionHelper.CreateAction(ClusterNode.PropagateConfigurationId, Resources.ClusterNode_Actions_Synchronize_To_Cluster, Resources.ClusterNode_Actions_Synchronize_To_Cluster_Tooltip, this, this.OnPropagateToClusterClicked)
                };
            }
            else
            {
                actions = new System.Collections.Generic.List<Presentation.ActionsPaneItemWrapper>
                {
                    ScopeNodeActionHelper.CreateAction(ClusterNode.AddMemberId, Resources.ClusterNode_Actions_Add_Member, Resources.ClusterNode_Actions_Add_Member_Tooltip, this, this.OnAddMemberClicked)
                };
            }

            // Appended after either branch, so the hostname action is always last.
            actions.Add(ScopeNodeActionHelper.CreateAction(ClusterNode.ChangeBaseURLId, Resources.ClusterNode_Actions_Change_Hostname, Resources.ClusterNode_Actions_Change_Hostname_Tooltip, this, this.OnChangeBaseURLClicked));

            return actions;
        }

        private void OnConsolePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("ClusterNode.OnConsolePropertyChanged: {0}, {1}", args.Property, args.NewValue);
            // Other console properties are only logged.
            if (args.Property == ConsoleProperty.IsEnabled)
            {
                OnConsoleIsEnabledPropertyChanged(args);
            }
        }

        private void OnConsoleIsEnabledPropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("ClusterNode.OnConsoleIsEnabledPropertyChanged: {0}", args.NewValue);
            // Convert.ToBoolean turns a null value into false and throws on a value it cannot
            // convert.
            var isEnabled = Convert.ToBoolean(args.NewValue);
            if (isEnabled)
            {
                WarnIfClusterMemberUpgradeNeeded();
            }
        }

        private void WarnIfClusterMemberUpgradeNeeded()
        {
            Logger.TraceInfo("ClusterNode.WarnIfClusterMemberUpgradeNeeded");
            this.clusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
            // A single-member cluster returns early with no check; any other count, zero included,
            // goes on to the version check.
            if (this.clusterConfigurationBL.GetClusterMembersCount() == 1)
            {
                return;
            }

            if (this.AreAllMembersRunningSameVersion())
            {
                return;
            }

            // After the information box is closed, the console navigates to this node by its
            // plugin name.
            MessageBoxProvider.Show(Resources.UpgradeWarningDialog_Title_Text, Resources.UpgradeWarningDialog_Message_Text, Presentation.Properties.Resources.DefaultDialogTitle, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Information, this.SnapIn);
            this.Navigator.ShowNode(this.PluginName);
        }

        private bool AreAllMembersRunningSameVersion()
        {
            // True means the BL reported no member with a version older than the local server.
            var result = !this.clusterConfigurationBL.ClusterMembersWithVersionsOlderThanLocalServer();
            Logger.TraceInfo("ClusterNode.AreAllMembersRunningSameVersion: {0}", result);
            return result;
        }

        /// <summary>
        /// Checks the cluster upgrade status and, if the upgrade is not complete,
        /// propagates the configuration to all members of the cluster.
        /// </summary>
        private void OnRequiresPropagationCheck(EventArgs args)
        {
            // A false status means the upgrade is not complete and triggers the upgrade
            // propagation dialog.
            var clusterUpgradeStatus = this.clusterConfigurationBL.GetClusterUpgradeStatus();
            Logger.TraceInfo("Cluster Upgrade Status: {0}", clusterUpgradeStatus);
            if (!clusterUpgradeStatus)
            {
                PropagateAfterUpgrade();
            }
        }
        private void OnRemoveMemberClicked(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo("Remove Option Clicked");
            var cluster = (ClusterNodeSummary)Context;
            // Captured before the dialog so the remaining count can be derived from RemovedCount
            // afterwards.
            var originalCount = cluster.Members.Count;
            bool refreshNode = false;
            using (var removeClusterMemberDialogHost = new MMCDialogHost<RemoveClusterMemberDialog, RemoveClusterMemberViewModel>())
            {
                removeClusterMemberDialogHost.ViewModel.WindowTitle = Resources.RemoveClusterMemberDialog_TitleText;
                // set cluster members in the list
                removeClusterMemberDialogHost.ViewModel.PopulateMembersList(cluster.Members);

                if (SnapIn.Console.ShowDialog(removeClusterMemberDialogHost) == DialogResult.OK)
                {
                    // IsRemoved false shows the error box and leaves refreshNode false, so the
                    // node is not refreshed.
                    if (!removeClusterMemberDialogHost.ViewModel.IsRemoved)
                    {
                        Logger.TraceInfo("Displaying Error in Remove");
                        MessageBoxProvider.Show(Resources.RemoveClusterMemberErrorHeader, Resources.RemoveClusterMemberErrorMessage, Resources.RemoveClusterMemberDialog_TitleText, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Error, SnapIn);
                    }
                    else if (removeClusterMemberDialogHost.ViewModel.RemovedCount > 0)
                    {
                        // Example: 4 members with 2 removed gives 2, so propagation runs; with 3
                        // removed it gives 1 and propagation is skipped.
                        var newCount = originalCount - removeClusterMemberDialogHost.ViewModel.RemovedCount;
                        //No need to do propagation when only one member remains in the cluster
                        if (newCount > 1)
                        {
                            this.PropagateToCluster();
                        }
                    }
                    // Propagation above runs inside the remove dialog's using block, before this
                    // flag is used.
                    refreshNode = removeClusterMemberDialogHost.ViewModel.IsRemoved && removeClusterMemberDialogHost.ViewModel.RemovedCount > 0;
                }
            }
            // The refresh happens after the dialog host has been disposed, outside the using
            // block.
            if (refreshNode)
            {
                this.Refresh(null);
            }
        }

        private void OnAddMemberClicked(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo("[ClusterNode::OnAddMemberClicked] Add new cluster member");

            using (var addClusterMemberDialoblogHost = new MMCDialogHost<AddClusterMemberDialog, AddClusterMemberViewModel>())
            {
                // A fresh ClusterAddController is given to the view model before the dialog opens.
                addClusterMemberDialoblogHost.ViewModel.Controller = new ClusterAddController();

                if (SnapIn.Console.ShowDialog(addClusterMemberDialoblogHost) == DialogResult.OK)
                {
                    this.Refresh(null);
                }
            }
        }

        private void OnPropagateToClusterClicked(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo("Synchronize To Cluster clicked");

            // The prompt names the local server's hostname captured in Initialize; any answer
            // other than Yes does nothing.
            var result = MessageBoxProvider.Show(string.Format(Resources.PropagateToCluster_Message_Text_DoYouWantToPropagate, localServer.Hostname), Resources.PropagateToCluster_Message_Text_PropagateToCluster, Resources.PropagateToCluster_Message_Title, CustomMessageBoxButton.YesNo, CustomMessageBoxIcon.Information, SnapIn);
            if (result == CustomMessageBoxResult.Yes)
            {
                this.PropagateToCluster();
            }
        }

        private void OnChangeBaseURLClicked(object sender, SyncActionEventArgs e)
        {
            string baseURL;
            long siteId;
            var utilitiesBl = IoC.Resolve<IUtilitiesBL>();
            var iisBl = IoC.Resolve<IiisBL>();
            // The current base URL and IIS site id seed the dialog; both address fields start with
            // the same value.
            utilitiesBl.GetBaseHostUri(out baseURL, out siteId);

            using (var changeHostnameDialogHost = new MMCDialogHost<ChangeHostnameDialog, ChangeHostnameViewModel>())
            {
                changeHostnameDialogHost.ViewModel.WindowTitle = Resources.ClusterNode_Actions_Change_Hostname;
                changeHostnameDialogHost.ViewModel.SuggestedAddress = baseURL;
                changeHostnameDialogHost.ViewModel.ServerAddress = baseURL;
                // FirstOrDefault leaves SelectedIISSite null when no IIS site has the stored id.
                changeHostnameDialogHost.ViewModel.SelectedIISSite = iisBl.GetWebSites().FirstOrDefault(iisSite => iisSite.Id == siteId); ;

                if (SnapIn.Console.ShowDialog(changeHostnameDialogHost) == DialogResult.OK)
                {
                    var clusterConfigurationBl = IoC.Resolve<IClusterConfigurationBL>();
                    // The address written back is ServerAddress as left by the dialog, which may
                    // differ from the suggested value.
                    clusterConfigurationBl.UpdateHostBaseUrl(changeHostnameDialogHost.ViewModel.ServerAddress);
                    this.Refresh(null);

                    //  notify so that the menubar and statusbar may update too
                    this.EventAggregator.GetEvent<RequestRefreshEvent>().Publish(null);
                }
            }
        }

        private void OnServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            Logger.TraceInfo("ClusterNode.OnServiceChanged: {0}", eventArgs.ServiceName);
            // The payload becomes the node's Context, so ClusterSummary on the next line returns
            // the new summary.
            this.Context = eventArgs.Payload;
            string baseURL;
            long siteId;
            // The base URL is read again on every event rather than cached.
            UtilitiesBl.GetBaseHostUri(out baseURL, out siteId);
            ViewModel.SetSummary(ClusterSummary, baseURL);
        }

        private void SetupIcon()
        {
            //  Add a 16x16 small icon for the node
            var sourceBitmap16 = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Cluster_h32bit_16.png");
            // One small-strip index serves as both the normal and the selected image.
            var index = SnapIn.SmallImages.AddStrip(sourceBitmap16);
            ImageIndex = index;
            SelectedImageIndex = index;

            //  Add a 32x32 large icon for the node
            var sourceBitmap32 = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Cluster_h32bit_32.png");
            // The index of the large strip is not stored; only the small-strip index is assigned
            // to the node.
            SnapIn.LargeImages.AddStrip(sourceBitmap32);
        }

        private void PropagateToCluster()
        {
            // The two wrappers differ only in the titles they pass to DoPropagate.
            DoPropagate(Resources.PropagateChanges_Dialog_Title, Resources.PropagateConfigurationDialog_PropagateSuccessful);
        }
        private void PropagateAfterUpgrade()
        {
            DoPropagate(Resources.UpgradePropagationDialog_Title_Text, Resources.UpgradePropagationDialog_SuccessTitle_Text);
        }

        private void DoPropagate(string title, string successTitle)
        {
            // ControlBox is set false before the dialog is shown; a new ClusterPropagateController
            // is created for each run.
            using (var propagateConfigurationDialogHost = new MMCDialogHost<PropagateConfigurationDialog, PropagateConfigurationViewModel> { ControlBox = false })
            {
                propagateConfigurationDialogHost.ViewModel.Controller = new ClusterPropagateController();
                propagateConfigurationDialogHost.ViewModel.Title = title;
                propagateConfigurationDialogHost.ViewModel.SuccessTitle = successTitle;

                // Only an OK result refreshes the node; any other result leaves it as it was.
                if (SnapIn.Console.ShowDialog(propagateConfigurationDialogHost) == DialogResult.OK)
                {
                    this.Refresh(null);
                }
            }
        }

        private string GetIconSource()
        {
            // The same 32x32 pack URI that SetupIcon loads for the large image, here used as the
            // plugin icon source.
            return "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Cluster_h32bit_32.png";
        }
    }
}
