/*
 * Exposes a propagation progress view model through a single read-only property.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    public interface IPropagationProgressDetails
    {
        PropagationProgressViewModel PropagationProgressDetails { get; }
    }
}
