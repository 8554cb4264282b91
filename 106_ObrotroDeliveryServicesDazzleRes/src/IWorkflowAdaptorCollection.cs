using System.Collections.Generic;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    /// <summary>
    /// A set of workflow adaptors registered as one component; the store merges the adaptors of
    /// every registered collection with the single ones.
    /// </summary>
    public interface IWorkflowAdaptorCollection : IEnumerable<IWorkflowAdaptor>
    {
    }
}
