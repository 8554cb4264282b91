/*
 * Copies an adaptor's name and priority from a configuration element into a read-only object, and
 * rejects a null element with ArgumentNullException.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    public class NFuseWorkflowAdaptorConfiguration
    {
        public NFuseWorkflowAdaptorConfiguration(NFuseWorkflowAdaptorElement config)
        {
            if (null == config)
            {
                throw new System.ArgumentNullException("config");
            }
            this.Name = config.Name;
            this.Priority = config.Priority;
        }

        public string Name { get; private set; }
        public int Priority { get; private set; }
    }
}
