namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons
{
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels;
    using Obrotro.DeliveryServices.Admin.Roaming.Beacons.Views;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Events;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Beacons scope node implementation.
    /// </summary>
    [PluggableScopeNode]
    public class BeaconsNode : PluggableScopeNodeBase
    {
        /// <summary>
        /// Manage beacon action for displaypane.
        /// </summary>
        public const string ManageBeaconSiteActionId = "BeaconsNode_ManageBeacon";

        /// <summary>
        /// Initialize view model.
        /// </summary>
        private BeaconViewModel BeaconViewModel { get; set; }

        #region Command Initialization

        /// <summary>
        /// Initialize node.
        /// </summary>
        public override void Initialize()
        {
            // Both view models are registered as container-controlled singletons, so every resolve
            // in this process shares one instance and its state.
            IoC.RegisterType<BeaconViewModel>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<AddEditBeaconViewModel>(new ContainerControlledLifetimeManager());

            EnabledStandardVerbs = StandardVerbs.Refresh;
            DisplayName = Properties.Resources.BeaconsNode_BeaconsNode_Title;

            // Resolved after registration so the node holds the same singleton instance that other
            // resolvers receive.
            this.BeaconViewModel = IoC.Resolve<BeaconViewModel>();

            // Associate the form view add main view. 
            AttachTypedFormViewDescription<MMCViewHost<BeaconsMainView>, BeaconsFormView>(Properties.Resources.BeaconsNode_BeaconsNode_Title);

            // setup for displaypane events
            EventAggregator.GetEvent<BeaconsChangedEvent>().Subscribe(OnBeaconsChanged);

            // subscribe to the configure beacons event.
            EventAggregator.GetEvent<ConfigureBeaconsEvent>().Subscribe(OnConfigureBeacons, ThreadOption.PublisherThread, false);

            // Subscribe to the gateway changed events.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(
                OnGatewaysChanged,
                ThreadOption.PublisherThread,
                false,
                args => AdminConsoleServices.IsForGateways(args));

            // Setup the icon related properties.
            SetupIcon();

            // Register node with navigator
            Navigator.Register(this);

            // set Plugin attributes
            PluginDescription = Properties.Resources.Beacons_PluginDescription;
            // Uses the same resource as the small icon loaded in SetupIcon.
            PluginIconSource = GetIconSource();
        }

        #endregion

        #region ScopeNode Implementation

        /// <summary>
        /// Fetch Node Information
        /// </summary>
        public override void InitializeData()
        {
            // The default internal beacon is created before the refresh so the first list
            // published already contains it.
            BeaconsController.EnsureThereIsAnInternalBeacon();
            BeaconsController.RefreshBeacons();
        }

        /// <summary>
        /// Refresh the node.
        /// </summary>
        /// <param name="status">Object to be used for asynchronous operation progress reporting.</param>
        public override void Refresh(AsyncStatus status)
        {
            BeaconsController.RefreshBeacons();
        }

        #endregion

        #region Actions Implementation

        /// <summary>
        /// Retrieve Actions to show in Action Bookmark.
        /// </summary>
        /// <returns>List of Actions to show in Action Bookmark.</returns>
        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            return PopulateActions();
        }

        /// <summary>
        /// Handles the BeaconsChanged event
        /// </summary>
        /// <param name="beaconsSummary">Beacons wrapper.</param>
        private void OnBeaconsChanged(BeaconsSummary beaconsSummary)
        {
            Context = beaconsSummary;
            // The shared view model is updated on every changed event, including refreshes started
            // from the form view or by gateway changes.
            BeaconViewModel.SetBeacons(beaconsSummary);
        }

        /// <summary>
        /// Populates the list of ActionsPaneItemWrapper
        /// </summary>
        /// <returns>List of actions.</returns>
        private IList<ActionsPaneItemWrapper> PopulateActions()
        {
            var actions = new List<ActionsPaneItemWrapper>
                                   {
                                       ScopeNodeActionHelper.CreateAction(
                                               ManageBeaconSiteActionId,
                                               Properties.Resources.BeaconsNode_ManageBeacon,
                                               Properties.Resources.BeaconsNode_ManageBeacons_Description,
                                               this,
                                               OnManageBeaconSiteAction),
                                   };

            return actions;
        }

        /// <summary>
        /// Handles Manage Beacon Site Action
        /// </summary>
        /// <param name="sender">The Synchronous action.</param>
        /// <param name="e">Action Event Argument.</param>
        private void OnManageBeaconSiteAction(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo(@"BeaconsNode.OnManageBeaconSiteAction, SnapIn as parent window.");

            ShowManageBeaconsDialog(SnapIn);
        }

        #endregion

        /// <summary>
        /// Handles the Configure Beacons event.
        /// </summary>
        /// <param name="args">Service event arguemnts argument.</param>
        private static void OnConfigureBeacons(ServiceEventArgs args)
        {
            Logger.TraceInfo(@"BeaconsNode.OnConfigureBeacons");

            // Get the snapin just in case we need to use it as the parent.
            var parentSnapIn = args.Payload as NamespaceSnapInBase;

            ShowManageBeaconsDialog(parentSnapIn);
        }

        /// <summary>
        /// Shows the Manage Beacons dialog.
        /// </summary>
        /// <param name="parentSnapIn">Namespace snapin host.</param>
        private static void ShowManageBeaconsDialog(NamespaceSnapInBase parentSnapIn)
        {
            Logger.TraceInfo(@"BeaconsNode.ShowManageBeaconsDialog");

            // Show the UI, and use the parent as the owner window.
            using (var hostdlg = new MMCDialogHost<ManageBeacons, ManageBeaconViewModel>())
            {
                // With a snap-in the dialog is parented to the console window; without one it
                // opens as an unowned modal dialog.
                if (parentSnapIn != null)
                {
                    Logger.TraceInfo(@"BeaconsNode.ShowManageBeaconsDialog: SnapIn as parent window.");
                    parentSnapIn.Console.ShowDialog(hostdlg);
                }
                else
                {
                    Logger.TraceInfo(@"BeaconsNode.ShowManageBeaconsDialog: SnapIn was null.");
                    hostdlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Handles the Gateways changed event.
        /// </summary>
        /// <param name="args">Service event arguments.</param>
        private void OnGatewaysChanged(ServiceChangedEventArgs args)
        {
            Logger.TraceInfo(@"BeaconsNode.OnGatewaysChanged: Gateways changed, update beacons");
            // Gateway changes can alter which beacons exist, so the whole list is read again.
            BeaconsController.RefreshBeacons();
        }

        /// <summary>
        /// Setup the icon.
        /// </summary>
        private void SetupIcon()
        {
            Bitmap smallIcon = ImageUtils.GetBitmapFromPackUri(@"pack://application:,,,/Obrotro.DeliveryServices.Admin.Roaming.BeaconsScopeNode;Component/001_Roaming_Combo_All.ico");
            int smallIconIndex = SnapIn.SmallImages.AddStrip(smallIcon);
            ImageIndex = smallIconIndex;
            SelectedImageIndex = smallIconIndex;

            // create large icon strip
            Bitmap largeIcon = ImageUtils.GetBitmapFromPackUri(@"pack://application:,,,/Obrotro.DeliveryServices.Admin.Roaming.BeaconsScopeNode;Component/001_Roaming_h32bit_48.png");
            // The large image is scaled to 32 by 32 before it is added to the large image strip.
            Bitmap largeIconSmooth = new Bitmap(largeIcon, 32, 32);
            SnapIn.LargeImages.AddStrip(largeIconSmooth);
        }

        /// <summary>
        /// Gets the icon source for the node
        /// </summary>
        /// <returns>Icon Source</returns>
        [Localizable(false)]
        private static string GetIconSource()
        {
            const string Result = @"pack://application:,,,/Obrotro.DeliveryServices.Admin.Roaming.BeaconsScopeNode;Component/001_Roaming_Combo_All.ico";
            return Result;
        }
    }
}
