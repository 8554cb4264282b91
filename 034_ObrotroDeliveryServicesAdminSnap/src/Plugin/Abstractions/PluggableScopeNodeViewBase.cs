/*
 * Base class for MMC form views that belong to pluggable scope nodes. On MMC initialization it
 * discovers view extensions, runs InitializeView, and then runs each extension's
 * InitializeViewExtension. The first time the view is shown it runs InitializeViewData, and on
 * every show it records itself as the navigator's selected view. Setting Context rebuilds the
 * selection actions inside one begin/end update and passes each extension's overview items to
 * SetExtensionOverviewItems. It then raises ContextChanged.
 */
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;
using Microsoft.ManagementConsole;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    public class PluggableScopeNodeViewBase : FormView, IPluggableScopeNodeView, IScopeNodeView
    {
        public delegate void ContextObjectChangedEventHandler();
        public event ContextObjectChangedEventHandler ContextChanged;

        #region ### Private Members ###

        /// <summary>
        /// Limits InitializeViewData to the first OnShow.
        /// </summary>
        private bool initialized;
        private object contextObject;

        private readonly List<IPluggableScopeNodeViewExtension> viewExtensions;
        #endregion### Private Members ###

        #region constructor
        protected PluggableScopeNodeViewBase()
        {
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            EventAggregator = IoC.Resolve<IEventAggregator>();

            viewExtensions = new List<IPluggableScopeNodeViewExtension>();
        }

        #endregion constructor

        #region Properties

        public IMessageBoxProvider MessageBoxProvider { get; private set; }
        protected IEventAggregator EventAggregator { get; private set; }
        /// <summary>
        /// Gets the pluggable scope node.
        /// </summary>
        /// <value>The pluggable scope node.</value>
        public IPluggableScopeNode PluggableScopeNode
        {
            // The direct cast throws InvalidCastException if the owning scope node does not
            // implement IPluggableScopeNode.
            get { return (IPluggableScopeNode)ScopeNode; }
        }

        #endregion Properties

        #region Public Methods
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            IPluginDiscovery pluginDiscovery = IoC.Resolve<IPluginDiscovery>();
            // Discovery runs before the view's own InitializeView, and the extensions are
            // initialized only after it.
            viewExtensions.AddRange(pluginDiscovery.DiscoverViewExtensions(this));

            InitializeView();

            foreach (IPluggableScopeNodeViewExtension viewExtension in viewExtensions)
            {
                viewExtension.InitializeViewExtension(this);
            }
        }


        protected override void OnShow()
        {
            // The flag is set before InitializeViewData runs, so an exception thrown there does
            // not cause a retry on the next show.
            if (!initialized)
            {
                initialized = true;
                InitializeViewData();
            }

            // keep track of the last view selected by the user
            IoC.Resolve<INavigator>().SelectedView = this;
}

        #endregion Public Methods

        #region Private Methods
        private void BeginContextActionUpdates()
        {
            SelectionData.BeginUpdates();
        }

        protected void SetContextActionsDisplayName(string displayName)
        {
            SelectionData.DisplayName = displayName;
            SelectionData.Update(displayName, false, null, null);
        }

        protected void AddContextActions(ActionsPaneItem[] items)
        {
            // Items are appended to the collection; SetContextObject clears it first, so calls
            // made elsewhere add to the current set.
            SelectionData.ActionsPaneItems.AddRange(items);
        }

        #endregion Private Methods

        #region Implementation of IPluggableScopeNodeViewFramework

        /// <summary>
        /// Ends the context action updates.
        /// </summary>
        private void EndContextActionUpdates()
        {
            SelectionData.EndUpdates();
        }

        /// <summary>
        /// Clears the context data.
        /// </summary>
        protected void ClearContextActionData()
        {
            SelectionData.Clear();
        }

        /// <summary>
        /// Clears the context actions.
        /// </summary>
        private void ClearContextActions()
        {
            SelectionData.ActionsPaneItems.Clear();
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public object Context
        {
            get { return contextObject; }
            set { SetContextObject(value); }
        }

        /// <summary>
        /// Gets the FormView.
        /// </summary>
        /// <value>The view.</value>
        public FormView View
        {
            get { return this; }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected virtual void InitializeView()
        {
        }

        /// <summary>
        /// Initializes the view data.
        /// </summary>
        protected virtual void InitializeViewData()
        {
        }

        /// <summary>
        /// Gets the view actions.
        /// </summary>
        /// <returns></returns>
        protected virtual IList<ActionsPaneItemWrapper> GetViewActions()
        {
            return null;
        }


        protected virtual void SetExtensionOverviewItems(IList<KeyValueListItem> summaryItems)
        {
        }

        #endregion

        private void SetContextObject(object value)
        {
            // The value is stored first so GetViewActions and the extensions can read the new
            // context.
            contextObject = value;

            // Updates are batched: the old actions and selection data are cleared, the merged
            // actions are added, and then the batch ends.
            BeginContextActionUpdates();
            ClearContextActions();
            ClearContextActionData();

            var viewActions = new List<ActionsPaneItemWrapper>();

            var actions = GetViewActions();

            if (actions != null)
            {
                viewActions.AddRange(actions);
            }

            var extensionActions = new List<ActionsPaneItemWrapper>();

            foreach (var viewExtension in viewExtensions)
            {
                actions = viewExtension.GetViewExtensionActions();
                if (actions != null)
                {
                    extensionActions.AddRange(actions);
                }

            }

            // View actions and extension actions are merged with the same helper the scope node
            // uses; a null list counts as empty.
            var allActions =
                ScopeNodeActionHelper.AggregateActions(viewActions, extensionActions);

            AddContextActions(allActions.Select(a => a.ActionsPaneItem).ToArray());
            EndContextActionUpdates();

            IList<KeyValueListItem> summaryItems;
            // SetExtensionOverviewItems is called once for each extension that returns non-null
            // items, not once with a combined list, so an override may see several calls.
            foreach (var viewExtension in viewExtensions)
            {
                // summary items
                summaryItems = viewExtension.GetExtensionOverviewItems();
                if (summaryItems != null)
                {
                    SetExtensionOverviewItems(summaryItems);
                }

            }

            // Raised last, once the actions and overview items are in place.
            RaiseContextChanged();
        }

        private void RaiseContextChanged()
        {
            // An event with no subscribers holds no delegate, so it is checked for null before it
            // is invoked.
            if (ContextChanged != null)
            {
                ContextChanged();
            }
        }
    }
}
