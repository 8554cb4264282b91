namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;

    using Microsoft.ManagementConsole;

    // NOTE : Do not like to pass state in via setters, but
    // for expediency this has been chosen rather than
    // adding a new method to the interface.

    /// <summary>
    /// This interface must be implemented to create a Scope Node Object.
    /// </summary>
    public interface IPluggableScopeNodeOperation
    {
        #region Public Properties

        /// <summary>
        /// Context is passed in through the setter, so it needs to be set before the methods below
        /// depend on it.
        /// </summary>
        object Context { get; set; }

        /// <summary>
        /// Read-only, so callers cannot add or remove extensions through this property.
        /// </summary>
        ReadOnlyCollection<IPluggableScopeNodeExtension> NodeExtensions { get; }

        #endregion

        #region Public Methods and Operators

        void Initialize();

        void InitializeData();

        void Refresh(AsyncStatus status);

        /// <summary>
        /// requestingPluginName identifies which plugin is asking for the control.
        /// </summary>
        UserControl GetViewControl(FormView view, string requestingPluginName);

        IList<ActionsPaneItemWrapper> GetActions();

        void RefreshActions();

        #endregion
    }
}
