namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;

    using Microsoft.ManagementConsole;

    /// <summary>
    /// This class must be implemented to create a Scope Node Extension.
    /// </summary>
    public interface IPluggableScopeNodeExtension
    {
        #region Public Methods

        /// <summary>
        /// This method is called when an extension is initialized.
        /// </summary>
        /// <param name="scopeNode">
        /// The scope node.
        /// </param>
        void InitializeExtension(IPluggableScopeNode scopeNode);

        /// <summary>
        /// This method is fired when the scope node is refreshed.
        /// </summary>
        /// <param name="status">
        /// The asynchronous status.
        /// </param>
        void RefreshExtension(AsyncStatus status);

        /// <summary>
        /// This returns the Actions to add to the ScopeNode. (Actions Pane)
        /// </summary>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        IList<ActionsPaneItemWrapper> GetExtensionActions();

        /// <summary>
        /// Loads the data the extension needs. It is kept separate from InitializeExtension, which
        /// only receives the scope node.
        /// </summary>
        void InitializeExtensionData();

        /// <summary>
        /// Returns any extension grid columns.
        /// </summary>
        /// <param name="identityColumnViewModel">The identity column view model.</param>
        /// <returns>
        /// Additional column view models.
        /// </returns>
        List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel);

        #endregion
    }
}
