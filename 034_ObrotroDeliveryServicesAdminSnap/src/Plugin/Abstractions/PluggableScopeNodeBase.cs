/*
 * Base class for MMC scope nodes that host child plugins and extensions. InitializeScopeNode sets
 * the console mode and the node mode. In Full mode it also discovers child plugins and adds them
 * as child nodes. It then discovers extensions and runs Initialize, each extension's
 * InitializeExtension, and each child's InitializeScopeNode with this node's mode.
 * InitializeScopeNodeData follows the same order for data and then subscribes to refresh requests.
 * Setting Context rebuilds the actions pane and the extension grid columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    public class PluggableScopeNodeBase : ScopeNodeBase, IPluggableScopeNode, IPluggableScopeNodeFramework, IPluggableScopeNodeOperation
    {
        #region Fields

        private object contextObject;
        private string pluginName;
        private OperationMode mode;

        /// <summary>
        /// Extensions discovered for this node; InitializeScopeNode fills it, and refresh, actions
        /// and columns all read from it.
        /// </summary>
        private readonly List<IPluggableScopeNodeExtension> scopeNodeExtensions;

        /// <summary>
        /// Only contains the plugins
        /// </summary>
        private readonly List<IPluggableScopeNodeFramework> orderedPlugins;

        #endregion Fields
        #region Protected Constructors

        /// <summary>
        /// Services are resolved here, so IEventAggregator, INavigator and IMessageBoxProvider must
        /// be registered before any node is constructed.
        /// </summary>
        protected PluggableScopeNodeBase() : base(true)
        {
            EventAggregator = IoC.Resolve<IEventAggregator>();
            Navigator = IoC.Resolve<INavigator>();
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            orderedPlugins = new List<IPluggableScopeNodeFramework>();
            scopeNodeExtensions = new List<IPluggableScopeNodeExtension>();
        }

        #endregion Protected Constructors
        #region Base Class Overrides

        #region IPluggableScopeNode

        public IEventAggregator EventAggregator { get; private set; }

        public INavigator Navigator { get; private set; }

        public IMessageBoxProvider MessageBoxProvider { get; private set; }

        public WizardControllerBase WizardController { get; set; }

        public IEnumerable<IPluggableScopeNodeFramework> Plugins
        {
            get
            {
                // Flattens the tree depth-first: each direct child is followed by everything its
                // own Plugins returns. For children A (which has child A1) and B, the result is A,
                // A1, B. A new list is built on each read.
                var allPlugIns = new List<IPluggableScopeNodeFramework>();

                foreach (var plugin in orderedPlugins)
                {
                    allPlugIns.Add(plugin);
                    allPlugIns.AddRange(plugin.Plugins);
                }

                return allPlugIns;
            }
        }

        #endregion IPluggableScopeNode

        /// <summary>
        /// Runs the base first, then this node's Refresh, then each extension's RefreshExtension in
        /// discovery order. Child plugin nodes are not refreshed from here.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            Refresh(status);
            foreach (var sce in scopeNodeExtensions)
            {
                sce.RefreshExtension(status);
            }
        }

        /// <summary>
        /// Without an assigned WizardController nothing is shown and Cancel is returned.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowWizard(string caption)
        {
            if (WizardController != null)
            {
                return WizardController.ShowWizard(this, caption);
            }
            return System.Windows.Forms.DialogResult.Cancel;
        }

        #endregion Base Class Overrides
        #region IPluggableScopeNodeOperation

        public object Context
        {
            get { return contextObject; }
            // Setting Context rebuilds the actions pane and the extension grid columns through
            // SetContextObject.
            set { SetContextObject(value); }
        }

        public virtual void Initialize()
        {
        }

        public virtual void InitializeData()
        {
        }


        protected virtual void SetExtensionColumns(List<GridColumnViewModel> extensionColumns)
        {
        }

        /// <summary>
        /// The default null means SetContextObject asks no extension for columns and passes an
        /// empty list to SetExtensionColumns.
        /// </summary>
        protected virtual GridColumnViewModel GetIdentityColumn()
        {
            return null;
        }
        #endregion IPluggableScopeNodeOperation
        #region Overrideable Methods


        public virtual void Refresh(AsyncStatus status)
        {
        }

        public virtual System.Windows.Controls.UserControl GetViewControl(FormView view, string requestingPluginName)
        {
            return null;
        }

        public virtual IList<ActionsPaneItemWrapper> GetActions()
        {
            return null;
        }

        #endregion Overrideable Methods
        #region Public Methods
        /// <summary>
        /// Force the scope node to refresh its actions menu.
        /// </summary>
        public void RefreshActions()
        {
            // The node's own actions and the extension actions are kept in separate lists and
            // merged by ScopeNodeActionHelper.AggregateActions. A null from GetActions or from an
            // extension counts as no actions.
            List<ActionsPaneItemWrapper> scopeNodeActions = new List<ActionsPaneItemWrapper>();

            var actions = GetActions();

            if (actions != null)
            {
                scopeNodeActions.AddRange(actions);
            }

            // Define a list for all extension actions
            List<ActionsPaneItemWrapper> extensionActions = new List<ActionsPaneItemWrapper>();

            // Step through each extension
            foreach (IPluggableScopeNodeExtension e in scopeNodeExtensions)
            {
                actions = e.GetExtensionActions();

                if (actions != null)
                {
                    extensionActions.AddRange(actions);
                }
            }

            var allActions =
                ScopeNodeActionHelper.AggregateActions(scopeNodeActions, extensionActions);

            // Only the wrapped ActionsPaneItem objects are handed to SetActions.
            SetActions(allActions.Select(a => a.ActionsPaneItem).ToArray());
        }

        #endregion Public Methods

        #region### Plugin Specific Properties ###




        public virtual ReadOnlyCollection<IPluggableScopeNodeExtension> NodeExtensions
        {
            // Returns a new read-only wrapper over the live list, so callers see later additions
            // but cannot add or remove extensions themselves.
            get { return new ReadOnlyCollection<IPluggableScopeNodeExtension>(scopeNodeExtensions); }
        }

        #region### Plubin Specific Properties ###

        public string PluginName
        {
            get { return pluginName; }
            set
            {
                // Write-once: a second assignment throws InvalidOperationException, even with the
                // same value, and a null or empty value throws ArgumentOutOfRangeException. The
                // name is matched against refresh requests and is sent in mode-change events.
                if (pluginName != null)
                {
                    // can only be set once
                    throw new InvalidOperationException();
                }

                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                pluginName = value;
            }
        }

        public string PluginDescription { get; set; }

        public string PluginIconSource { get; set; }

        public ScopeNode ScopeNode
        {
            // The node itself is the scope node that parents add to their Children.
            get { return this; }
        }

        /// <summary>
        /// The View that gets displayed in the center tab area for this scope node
        /// </summary>
        public View View { get; set; }

        #endregion###

        #endregion### Plugin Specific Properties ###

        #region### Default Mode Implementation ###

        /// <summary>
        /// The console-wide mode; it is stored before Mode because GetSafePluginMode reads it.
        /// </summary>
        public OperationMode AdminConsoleMode { get; protected set; }

        public OperationMode Mode
        {
            get { return mode; }
            protected set
            {
                // The requested value is first passed through GetSafePluginMode. The event is
                // published only when the result differs from the stored mode.
                OperationMode mode = GetSafePluginMode(value);
                if (this.mode != mode)
                {
                    this.mode = mode;
                    RaiseModeChanged();
                }
            }
        }

        // Determines the mode in which a plugin should be allowed to run in,
        // based on the overall mode of the admin console. This is needed
        // to gate some functionality.
        private OperationMode GetSafePluginMode(OperationMode requestedMode)
        {
            // Worked cases: a Full console yields Full for any request. Every other console mode,
            // InitialConfiguration included, returns the requested mode unchanged.
            var safeMode = requestedMode;

            switch (AdminConsoleMode)
            {
                case OperationMode.InitialConfiguration:
                    if (requestedMode == OperationMode.FirstUse)
                    {
                        safeMode = OperationMode.FirstUse;
                    }
                    break;
                case OperationMode.Full:
                    // In full admin console mode, we have all plugins loaded in full mode.
                    safeMode = OperationMode.Full;
                    break;
                case OperationMode.FirstUse:
                    // In firstuse console mode, we have all plugins loaded in first use mode.
                    break;
                case OperationMode.MultipleTenant:
                    break;

            }

            return safeMode;
        }

        /// <summary>
        /// Initializes the scopenode as well as the extensions.
        /// </summary>
        /// <param name="adminConsoleMode"></param>
        public void InitializeScopeNode(OperationMode adminConsoleMode)
        {
            // AdminConsoleMode must be assigned before Mode, because the Mode setter filters its
            // value through it.
            AdminConsoleMode = adminConsoleMode;
            // At a minimum this sets up pane views for each scope node
            // If mode is not set at this point then the mode value when actions
            // are calculated will default to FirstUse
            Mode = AdminConsoleMode;

            // Discover and create plug-in scope nodes
            IPluginDiscovery pluginDiscovery = IoC.Resolve<IPluginDiscovery>();

            // Children should never be created if we're in first use mode
            if (Mode == OperationMode.Full)
            {
                // Both lists are cleared first, so a repeat call in Full mode replaces the child
                // nodes instead of duplicating them.
                Children.Clear();

                // Create child plugin scope nodes
                orderedPlugins.Clear();
                // Discovery receives this node's mode and PluginName; the children keep the order
                // in which discovery returns them.
                orderedPlugins.AddRange(pluginDiscovery.DiscoverPlugins(Mode, PluginName));

                foreach (IPluggableScopeNodeFramework childPlugin in orderedPlugins)
                {
                    Children.Add(childPlugin.ScopeNode);
                }
            }

            // Now we need to iterate through all the Extensions added (pluginDiscovery discovers the extensions).
            scopeNodeExtensions.AddRange(pluginDiscovery.DiscoverPluginExtensions(this));

            // The node's own Initialize runs after extension discovery but before any extension or
            // child is initialized.
            Initialize();

            // Only the Refresh standard verb is enabled on the node.
            EnabledStandardVerbs = StandardVerbs.Refresh;
            foreach (IPluggableScopeNodeExtension extension in scopeNodeExtensions)
            {
                extension.InitializeExtension(this);
            }
            foreach (IPluggableScopeNodeFramework plugin in orderedPlugins)
            {
                // Children are initialized with this node's already-filtered Mode. Outside Full
                // mode this list holds only what an earlier Full-mode call put there.
                plugin.InitializeScopeNode(Mode);
            }
        }

        public void InitializeScopeNodeData()
        {
            // Runs the node first, then its extensions, then its child plugins, which recurse into
            // their own children. The refresh subscription comes after all of this, so no refresh
            // request reaches the node before its data is initialized.
            InitializeData();

            foreach (var scopeNodeExtension in scopeNodeExtensions)
            {
                scopeNodeExtension.InitializeExtensionData();
            }
            foreach (IPluggableScopeNode plugin in orderedPlugins)
            {
                plugin.InitializeScopeNodeData();
            }

            //Whenever a refresh is raised, call all the refresh events.
            EventAggregator.GetEvent<RequestRefreshEvent>().Subscribe(OnRefreshRequested);
        }

        /// <summary>
        /// This explicit implementation lets code holding the interface trigger the protected MMC
        /// refresh override.
        /// </summary>
        void IPluggableScopeNodeFramework.OnRefresh(AsyncStatus status)
        {
            OnRefresh(status);
        }

        private void OnRefreshRequested(ServiceEventArgs args)
        {
            // A null payload refreshes every subscribed node. Otherwise only the node whose
            // PluginName matches ServiceName in an ordinal, case-sensitive comparison refreshes.
            // The AsyncStatus passed on is null, so Refresh overrides and extensions must handle a
            // null status.
            if (args == null || PluginName.Equals(args.ServiceName))
            {
                ((IPluggableScopeNodeFramework)this).OnRefresh(null);
            } 
        }
        #endregion### Default Mode Implementation ###
        #region Methods

        private void SetContextObject(object value)
        {
            // The value is stored before the actions are rebuilt, so GetActions overrides can read
            // Context.
            contextObject = value;
            RefreshActions();

            var extensioncolumns = new List<GridColumnViewModel>();

            // the identity column would be the instance id
            var identityColumn = GetIdentityColumn();

            foreach (IPluggableScopeNodeExtension extension in scopeNodeExtensions)
            {
               
                // Each extension's columns are requested against the identity column and appended
                // in discovery order; a null result adds nothing.
                if (identityColumn != null)
                {
                    var extensionColumns = extension.GetExtensionColumns(identityColumn);
                    if (extensionColumns != null)
                    {
                        extensioncolumns.AddRange(extensionColumns);
                    }
                }
            }

            SetExtensionColumns(extensioncolumns);
        }

        private void RaiseModeChanged()
        {
            // Carries PluginName, the literal "Mode" and the new mode value.
            EventAggregator.GetEvent<PluginPropertyChangedEvent>().Publish(
                new PluginPropertyChangedEventArgs(
                    PluginName,
                    "Mode",
                    Mode));
        }

        #endregion Methods
    }
}
