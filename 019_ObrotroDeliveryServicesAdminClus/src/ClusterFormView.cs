namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

    /// <summary>
    /// Scope node to manage Cluster.
    /// </summary>
    internal class ClusterFormView : PluggableScopeNodeViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterFormView"/> class.
        /// </summary>
        public ClusterFormView()
        { 
        }
    }
}
