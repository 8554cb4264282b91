namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// The DeliveryServicesNode class is the root scope node that contains all the scope nodes objects in the snap-in.
    /// </summary>
    [NodeType("{9707B703-C350-4F2D-B7E0-CC93D9D3AB74}")]
    public class DeliveryServicesNode : ScopeNodeBase
    {
        #region Fields (4)

        /// <summary>Initial count of plugins that deliver initial configuration.
        /// Nodes that are managed by such plugins will not be displayed in the tree unless all these plugins are
        /// done delivering their initial configuration.</summary>
        private int pluginsInitialConfigExpectedCount;

        /// <summary>Count of plugins that finished with delivering their initial configuration.
        /// Nodes that are managed by such plugins will be displayed in the tree once all such plugins are
        /// complete with delivering their initial configuration.</summary>
        private int pluginsInitialConfigDoneCount;

        /// <summary>Operation mode of the Admin Console.</summary>
        private OperationMode mode;

        /// <summary>Plugin nodes in load order.</summary>
        private readonly List<IPluggableScopeNodeFramework> orderedPluginNodes = new List<IPluggableScopeNodeFramework>();
        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="DeliveryServicesNode"/> class.
        /// </summary>
        public DeliveryServicesNode()
            : base(true)
        {
            Logger.TraceInfo("DeliveryServicesNode constructor");

            // Icons and the display name are set before the admin check, so even the error view
            // shows the node's proper icon and title.
            SetupIcon();
            DisplayName = Resources.RootNode_DisplayName;

            // A non-admin user gets only the error message view. No plugins are discovered, no
            // events are subscribed, and FrameworkBL and EventAggregator stay null.
            if (!IsUserAdministrator())
            {
                ShowYouMustBeAdminError();
            }
            else
            {
                InitializeNode();
            }
        }

        private void InitializeNode()
        {
            Logger.TraceInfo("DeliveryServicesNode.InitializeNode");


            //// We want to enable DS root scopeNode's actions 
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // Any earlier description is dropped first, so a reload through ReloadPluginsImpl
            // leaves exactly one welcome view.
            ViewDescriptions.Clear();
            AttachTypedFormViewDescription<MMCViewHost<DeliveryServicesWelcomeScreen>, DeliveryServicesFormView>(Resources.DeliveryServicesNode_DeliveryServicesNode_Delivery_Services_Node);

            bool canUsePowerShell = this.SnapIn.GetCanUsePowerShell();
            bool isSnapInEnabled = this.SnapIn.GetIsEnabled();

            // FrameworkBL is only resolved when PowerShell and the signing block are both usable.
            // Otherwise mode keeps its previous value, which is the enum default on first run, and
            // the Mode setter does not persist mode changes.
            if (canUsePowerShell)
            {
                FrameworkBL = IoC.Resolve<IFrameworkBL>();
                mode = FrameworkBL.GetAdminConsoleOperationMode();
            }

            EventAggregator = IoC.Resolve<IEventAggregator>();

            // InitializeNode runs again on every reload, and each run adds another subscription
            // here.
            EventAggregator.GetEvent<PluginPropertyChangedEvent>().Subscribe(OnPluginPropertyChanged);

            // The setup-complete handler is only hooked in first-time configuration on an enabled
            // snap-in. OnSetupComplete also throws if it fires in any other mode.
            if (mode == OperationMode.FirstTimeConfiguration)
            {
                if (isSnapInEnabled)
                {
                    EventAggregator.GetEvent<SetupCompleteEvent>().Subscribe(OnSetupComplete);
                }
            }

            IoC.Resolve<INavigator>().Clear();

            // Clears the actions in the action pane if the user clicks on the root node
            SetActions(null);

            // When the snap-in is disabled the tree stays empty. OnRefresh later checks whether it
            // has become enabled and reloads if so.
            if (isSnapInEnabled)
            {
                SetupChildren();
            }
        }

        internal FormView View { get; set; }
        public IFrameworkBL FrameworkBL { get; private set; }
        public IEventAggregator EventAggregator { get; private set; }

        public IEnumerable<IPluggableScopeNodeFramework> Plugins
        {
            get
            {
                return new ReadOnlyCollection<IPluggableScopeNodeFramework>(orderedPluginNodes);
            }
        }

        #endregion Constructors

        #region methods

        /// <summary>
        /// Shows an error telling the user they must run the console as an administrator.
        /// </summary>
        private void ShowYouMustBeAdminError()
        {
            Logger.TraceError("Snap-in run by non-admin.");

            var view = new MessageViewDescription(
                Resources.DeliveryServicesNode_ShowYouMustBeAdminError_Obrotro_Delivery_Services_Management,
                Resources.DeliveryServicesNode_ShowYouMustBeAdminError_You_must_be_an_Administrator,
                MessageViewIcon.Error)
            {
                DisplayName = Resources.DeliveryServicesNode_DeliveryServicesNode_Delivery_Services_Node
            };

            ViewDescriptions.Add(view);
        }

        /// <summary>
        /// Determines whether the current user is running with administrative privileges.
        /// </summary>
        /// <returns>A boolean value indicating if the user is running with administrative privileges.</returns>
        private static bool IsUserAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();

            if (identity == null)
            {
                return false;
            }

            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Sets up the console icons.
        /// </summary>
        private void SetupIcon()
        {
            Bitmap smallIcon = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.DeliveryServices.Admin.SnapIn;Component/Images/DesktopApps_16x16.png");
            int smallIconIndex = SnapIn.SmallImages.AddStrip(smallIcon);
            ImageIndex = smallIconIndex;
            SelectedImageIndex = smallIconIndex;

            Bitmap largeIcon = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.DeliveryServices.Admin.SnapIn;Component/Images/DesktopApps_32x32.png");

            SnapIn.LargeImages.AddStrip(largeIcon);
        }

        internal OperationMode Mode
        {
            get
            {
                return mode;
            }

            set
            {
                if (mode != value)
                {
                    mode = value;
                    if (FrameworkBL != null)
                    {
                        FrameworkBL.SetAdminConsoleOperationMode(mode);
                    }

                    // Mode has already changed before the reload, so SetupChildren discovers
                    // plugins for the new mode. That reload can step Mode again recursively.
                    Logger.TraceInfo(string.Format("DeliveryServicesNode.Mode: Calling ReloadPlugins for new Admin Console mode: {0}", this.Mode));
                    ReloadPlugins();

                    Logger.TraceInfo("DeliveryServicesNode.Mode set to {0}", mode);
                    // This is published after the reload, so subscribers see the final mode even
                    // when the reload advanced it further.
                    EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Publish(new ConsolePropertyChangedEventArgs(ConsoleProperty.Mode, mode));
                }
            }
        }
        internal void ReloadPlugins()
        {
            // Let's use pass-through Invoke but in the context of the MMC thread as long as the callback doesn't get called by a different thread as per http://msdn.microsoft.com/en-us/library/system.threading.synchronizationcontext.aspx.
            Action<ScopeNode> doDelegateAction = this.ReloadPluginsImpl;
            // BeginInvoke followed straight away by EndInvoke runs the reload on the MMC thread
            // and blocks the caller until it finishes.
            IAsyncResult result = this.SnapIn.BeginInvoke(doDelegateAction, this);
            this.SnapIn.EndInvoke(result);
        }

        private void SetupChildren()
        {
            Children.Clear();
            orderedPluginNodes.Clear();

            pluginsInitialConfigExpectedCount = 0;
            pluginsInitialConfigDoneCount = 0;

            IPluginDiscovery pluginDiscovery = IoC.Resolve<IPluginDiscovery>();
            // Discovery runs with the current Mode and the "Root" location. The list then holds
            // top-level plugin nodes in load order.
            orderedPluginNodes.AddRange(pluginDiscovery.DiscoverPlugins(Mode, "Root"));

            // If no plugins exist for this mode, the console advances a step. The setter reloads,
            // and this recurses until it reaches Winterpark, which GetNextMode never leaves.
            if (orderedPluginNodes.Count == 0)
            {
                Mode = GetNextMode(Mode);
                return;
            }

            Logger.TraceInfo("DeliveryServicesNode.SetupChildren: Mode={0}; Plugins to load={1}", Mode, orderedPluginNodes.Count);

            foreach (IPluggableScopeNodeFramework node in orderedPluginNodes)
            {
                Logger.TraceInfo("Loading plugin {0}...", node.PluginName);

                // Scope nodes are only added to the tree in Winterpark. In earlier modes they stay
                // hidden until the initial configuration is done.
                if (Mode == OperationMode.Winterpark)
                {
                    Children.Add(node.ScopeNode);
                }

                node.InitializeScopeNode(Mode);
                // Only plugins that report Normal after InitializeScopeNode count as suppliers of
                // initial configuration. OnPluginModeChanged waits for that many Winterpark
                // notifications.
                if (Mode == OperationMode.Normal && node.Mode == OperationMode.Normal)
                {
                    pluginsInitialConfigExpectedCount++;
                }
            }

            Logger.TraceInfo("DeliveryServicesNode.SetupChildren: pluginsInitialConfigExpectedCount={0}", pluginsInitialConfigExpectedCount);

            // If no plugin can supply initial configuration, no notification would ever arrive, so
            // the console advances straight away.
            if (Mode == OperationMode.Normal && pluginsInitialConfigExpectedCount == 0)
            {
                // This is an unexpected state - no plugins are capable of delivering initial configuration
                Mode = GetNextMode(Mode);
                return;
            }

            foreach (IPluggableScopeNode pluggableNode in orderedPluginNodes)
            {
                pluggableNode.InitializeScopeNodeData();
            }

            {
                // This flattens the list into parent-then-children order, for example [A, B] with
                // A.Plugins=[a1] becomes [A, a1, B]. It must come after InitializeScopeNodeData,
                // because the child Plugins are only read at this point.
                List<IPluggableScopeNodeFramework> orderedNodesList = new List<IPluggableScopeNodeFramework>();

                foreach (IPluggableScopeNodeFramework parentNode in orderedPluginNodes)
                {
                    orderedNodesList.Add(parentNode);
                    orderedNodesList.AddRange(parentNode.Plugins);
                }

                orderedPluginNodes.Clear();
                orderedPluginNodes.AddRange(orderedNodesList);
            }
        }
        #endregion methods

        #region Event handlers

        protected override void OnRefresh(AsyncStatus status)
        {
            Logger.TraceInfo("DeliveryServicesNode.OnRefresh");

            if (!this.SnapIn.GetIsEnabled())
            {
                // If SnapIn is disabled, try to confirm whether it has become enabled.
                // If it has become enabled, re-initialize the same.

                ((AdminConsoleSnapIn)SnapIn).SetConsoleEnabledState();
                // SetConsoleEnabledState may have changed IsEnabled, so it is read again here.
                if (this.SnapIn.GetIsEnabled())
                {
                    this.ReloadPlugins();
                }
            }

            base.OnRefresh(status);

            // The refresh is passed to every plugin, including the children flattened in
            // SetupChildren.
            foreach (IPluggableScopeNode pluggableNode in orderedPluginNodes)
            {
                pluggableNode.OnRefresh(status);
            }
        }

        private void OnPluginPropertyChanged(PluginPropertyChangedEventArgs eventArgs)
        {
            Logger.TraceInfo(String.Format("Handling PluginPropertyChangedEvent: Plugin {0}; Property {1}; New value {2}",
                eventArgs.PluginName, eventArgs.PropertyName, eventArgs.NewValue));

            if (eventArgs.PropertyName == "Mode")
            {
                // NewValue is converted to a string and parsed by enum name. A value that is not
                // an OperationMode name throws here.
                OperationMode newMode = (OperationMode)Enum.Parse(typeof(OperationMode), eventArgs.NewValue.ToString());

                OnPluginModeChanged(newMode);
            }
        }

        private void OnPluginModeChanged(OperationMode newMode)
        {
            Logger.TraceInfo("DeliveryServicesNode.OnPluginModeChanged: {0}", newMode);

            // Each plugin that reaches Winterpark counts once. A duplicate notification would
            // overcount, and the equality check would then never match.
            if (newMode == OperationMode.Winterpark)
            {
                this.pluginsInitialConfigDoneCount++;

                Logger.TraceInfo("DeliveryServicesNode.OnPluginModeChanged: pluginsInitialConfigDoneCount={0}; pluginsInitialConfigExpectedCount={1}",
                    this.pluginsInitialConfigDoneCount, this.pluginsInitialConfigExpectedCount);

                if (this.pluginsInitialConfigDoneCount == this.pluginsInitialConfigExpectedCount)
                {
                    // The welcome screen is told it is loading before the mode switch, which
                    // blocks for the whole reload. The short sleep gives the signal time to take
                    // effect first.
                    EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(true);
                    System.Threading.Thread.Sleep(50);
                    Mode = GetNextMode(Mode);
                }
            }
        }

        /// <summary>
        /// Handles a <see cref="SetupCompleteEvent"/>.
        /// Note that because of the cancellation state, we can't switch the console to the normal (post-setup)
        /// until the SetupViewNode has told us that it completed successfully, via this event.
        /// </summary>
        private void OnSetupComplete(SetupCompleteEventArgs eventArgs)
        {
            if (Mode != OperationMode.FirstTimeConfiguration)
            {
                // We don't expect this event unless we are running the in FTC state
                throw new InvalidOperationException(String.Format(Resources.DeliveryServicesNode_Error_Unexpected_Setup_Complete_Event_Received, Mode));
            }

            // A null eventArgs counts as not first-time configuration and leads to Normal.
            bool isForFirstTimeConfiguration = (eventArgs != null && AdminConsoleServices.IsForFirstTimeConfiguration(eventArgs));
            Mode = isForFirstTimeConfiguration ? OperationMode.Winterpark : OperationMode.Normal;
        }

        private void ReloadPluginsImpl(ScopeNode node)
        {
            AdminConsoleSnapIn snapIn = (AdminConsoleSnapIn)this.SnapIn;
            // The custom data is captured before IoC is rebuilt and restored afterwards, so it
            // survives the container reset.
            byte[] customData = snapIn.CustomDataService.CreateCustomData();

            ((AdminConsoleSnapIn)(this.SnapIn)).InitializeIoC();
            InitializeNode();

            snapIn.CustomDataService.Initialize(customData);

            if (this.View != null)
            {
                // View is only set once a form view exists. Reselecting the root then refreshes
                // the display after the reload.
                this.View.SelectScopeNode(this);
            }
        }

        /// <summary>
        /// Returns the mode to use based on which mode we are currently running as.
        /// The mode cycles as follows: FirstTimeConfiguration -> Normal -> Winterpark -> Winterpark -> Winterpark...
        /// </summary>
        private static OperationMode GetNextMode(OperationMode currentMode)
        {
            switch (currentMode)
            {
                case OperationMode.FirstTimeConfiguration:
                    return OperationMode.Normal;
                case OperationMode.Normal:
                    return OperationMode.Winterpark;
                case OperationMode.Winterpark:
                    return OperationMode.Winterpark;
                // Any unknown mode falls into Winterpark, the terminal mode.
                default:
                    return OperationMode.Winterpark;
            }
        }
        #endregion Event handlers
    }
}
