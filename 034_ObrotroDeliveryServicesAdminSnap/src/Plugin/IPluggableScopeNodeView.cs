namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    /// <summary>
    /// The PluggableScopeNodeFramework view.
    /// </summary>
    public interface IPluggableScopeNodeView : IScopeNodeView
    {
        /// <summary>
        /// Gets the context.
        /// </summary>
        object Context { get; }

        /// <summary>
        /// Gets the PluggableScopeNodeFramework.
        /// </summary>
        IPluggableScopeNode PluggableScopeNode { get; }
    }
}
