/*
 * Contract for listing task providers by key and creating workflow items from XML.
 */
using System.Collections.Generic;

namespace Obrotro.Velbelia.Common
{
    public interface ITaskProvider
    {
        Dictionary<string, ITaskProvider> FindTasks();
        WorkflowItem CreateWorkflowItem(string xmlSignature);
    };
}
