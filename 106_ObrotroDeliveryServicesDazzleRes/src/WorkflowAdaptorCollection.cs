using System.Collections;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    /// <summary>
    /// Adaptors keep the order the source sequence yields them.
    /// </summary>
    public class WorkflowAdaptorCollection : List<IWorkflowAdaptor>, IWorkflowAdaptorCollection
    {
        /// <summary>
        /// Constructor for a WorkflowAdaptorCollection
        /// </summary>
        /// <param name="adaptors"> A collection of adaptors which are instances of IWorkflowAdaptor </param>
        public WorkflowAdaptorCollection(IEnumerable<IWorkflowAdaptor> adaptors)
        {
            // A null sequence throws ArgumentNullException, and an empty one leaves the collection
            // empty.
            AddRange(adaptors);
        }
    }
}
