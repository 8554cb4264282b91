namespace Obrotro.DeliveryServices.Admin.LegacySupportViewExtension
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Stores;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Microsoft.ManagementConsole;

    /// <summary>
    /// Legacy support view extension
    /// </summary>
    [PluggableScopeNodeViewExtension]
    public class LegacySupportViewExtension : IPluggableScopeNodeViewExtension
    {
        /// <summary>
        /// Gets Enable legacy support Action Id
        /// </summary>
        public const string EnableLegacySupportId = "EnableLegacySupportId";
        /// <summary>
        /// Set in InitializeViewExtension and read later by the action callback, so initialization
        /// must happen before the action can run.
        /// </summary>
        private IPluggableScopeNodeView scopeNodeView;


        /// <summary>
        /// Initializes the legacy support view extension
        /// </summary>
        /// <param name="scopeNodeView">The scope node view object to extend</param>
        public void InitializeViewExtension(IPluggableScopeNodeView scopeNodeView)
        {
            Logger.TraceInfo("Called ExampleConsoleViewExtension initialize");
            this.scopeNodeView = scopeNodeView;
        }

        /// <summary>
        /// Gets the collection of actions to add to the scope node
        /// </summary>
        /// <returns>The collection of actions to add to the scope node</returns>
        public IList<ActionsPaneItemWrapper> GetViewExtensionActions()
        {
            Logger.TraceInfo("Called LegacySupportViewExtension get view extension actions");

            // The action is anchored to the "StoresNodeSeparator" position in the actions pane.
            var actions = new List<ActionsPaneItemWrapper>()
            {
                ScopeNodeActionHelper.CreateAction(
                    EnableLegacySupportId,
                    Properties.Resources.EnableLegacySupport_Action_Text, 
                    Properties.Resources.EnableLegacySupport_Action_Description,
                    "StoresNodeSeparator", 
                    true, 
                    null, 
                    ExampleActionCallback)
            };

            return actions;
        }
        
        /// <summary>
        /// Gets the collection of overview pane item names and values to add to the overview pane
        /// </summary>
        /// <returns>The collection of overview pane item names and values to add to the overview pane</returns>
        public IList<KeyValueListItem> GetExtensionOverviewItems()
        {
            // Returning null leaves the default overview items
            return null;
        }
        
        private void ExampleActionCallback(object sender, SyncActionEventArgs args)
        {
            Logger.TraceInfo("Called LegacySupportViewExtension action");

            // The view context is expected to be the selected store. The node's Stores list
            // supplies every store for building the default-store list.
            var storesNode = scopeNodeView.PluggableScopeNode.ScopeNode as StoresNode;
            var storeSummary = scopeNodeView.Context as StoreSiteSummary;

            // The action does nothing when the view context is not a StoreSiteSummary, for example
            // when no store is selected.
            if (storeSummary != null)
            {
                // The using block disposes the dialog host whether the dialog is confirmed or
                // cancelled.
                using (var dialog = new MMCDialogHost<EnableLegacySupportControl, EnableLegacySupportViewModel>())
                {
                    dialog.ViewModel.WindowTitle = Properties.Resources.EnableLegacySupport_Title;
                    // Initialize must run before ShowDialog so that the checkbox, URL and store
                    // list are filled in when the dialog opens.
                    dialog.ViewModel.Initialize(storesNode.Stores, storeSummary);
                    if (scopeNodeView.PluggableScopeNode.ScopeNode.SnapIn.Console.ShowDialog(dialog) == System.Windows.Forms.DialogResult.OK)
                    {
                        // The store list is refreshed only after OK, because only OK saves changes
                        // to the legacy-support flags.
                        StoresController.RefreshStoreList();
                    }
                }
            }
        }
    }
}
