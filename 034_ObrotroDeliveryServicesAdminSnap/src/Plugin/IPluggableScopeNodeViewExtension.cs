namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;

    /// <summary>
    /// Extends a scope node's result view with extra actions and overview items.
    /// </summary>
    public interface IPluggableScopeNodeViewExtension
    {
        /// <summary>
        /// Called when [view is selected].
        /// </summary>
        /// <param name="scopeNodeView">The scope node view.</param>
        void InitializeViewExtension(IPluggableScopeNodeView scopeNodeView);

        /// <summary>
        /// Gets the view extension actions.
        /// </summary>
        /// <returns>
        /// The list of actions an extension wants on the results pane.
        /// </returns>
        IList<ActionsPaneItemWrapper> GetViewExtensionActions();

        /// <summary>
        /// Gets the view extension overview items.
        /// </summary>
        /// <returns>
        /// The view extension overview items.
        /// </returns>
        IList<KeyValueListItem> GetExtensionOverviewItems();
    }
}
