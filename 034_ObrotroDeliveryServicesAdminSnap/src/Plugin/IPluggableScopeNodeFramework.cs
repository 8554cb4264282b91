namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    using System.Collections.Generic;

    using Microsoft.ManagementConsole;

    /// <summary>
    /// This interface defines the minimal properties and methods
    /// pluggable scope nodes need to implement to become plugins.
    /// </summary>
    public interface IPluggableScopeNodeFramework
    {
        /// <summary>
        /// Gets or sets the name of the plugin.
        /// </summary>
        /// <value>
        /// The name of the plugin.
        /// </value>
        string PluginName { get; set; }

        /// <summary>
        /// Gets or sets the plugin description.
        /// </summary>
        /// <value>
        /// The plugin description.
        /// </value>
        string PluginDescription { get; set; }

        /// <summary>
        /// Gets or sets the plugin icon source.
        /// </summary>
        /// <value>
        /// The plugin icon source.
        /// </value>
        string PluginIconSource { get; set; }

        /// <summary>
        /// Gets the scope node.
        /// </summary>
        /// <value>
        /// The scope node.
        /// </value>
        ScopeNode ScopeNode { get; }

        /// <summary>
        /// Gets or sets the root node view.
        /// </summary>
        /// <value>
        /// The root node view.
        /// </value>
        View View { get; set; }

        /// <summary>
        /// Gets the admin console mode.
        /// </summary>
        /// <value>
        /// The admin console mode.
        /// </value>
        OperationMode AdminConsoleMode { get; }

        /// <summary>
        /// Gets the operation mode.
        /// </summary>
        /// <value>
        /// The operation mode.
        /// </value>
        OperationMode Mode { get; }

        /// <summary>
        /// Initializes the root scope node and calls helper methods
        /// that inheritors of this interface can override.
        /// </summary>
        /// <param name="adminConsoleMode">Console mode.</param>
        void InitializeScopeNode(OperationMode adminConsoleMode);

        /// <summary>
        /// We tend to call this InitializeData largely because OnRefresh()
        /// has come to mean "freshen up the whole MMC console page" rather
        /// than "refresh the data this scope node knows about".
        /// </summary>
        void InitializeScopeNodeData();

        /// <summary>
        /// Gets the plugins.
        /// </summary>
        /// <value>
        /// The plugins.
        /// </value>
        IEnumerable<IPluggableScopeNodeFramework> Plugins { get; }

        /// <summary>
        /// Called on refresh.
        /// </summary>
        /// <param name="status">The asynchronous status.</param>
        void OnRefresh(AsyncStatus status);
    }
}
