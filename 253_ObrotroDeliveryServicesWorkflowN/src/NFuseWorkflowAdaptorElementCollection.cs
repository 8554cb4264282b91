namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;

    /// <summary>
    /// A configuration element collection that contains NFuse workflow adaptor instances.
    /// </summary>
    [ConfigurationCollection(typeof(NFuseWorkflowAdaptorElement))]
    public class NFuseWorkflowAdaptorElementCollection : ConfigurationElementCollection<string, NFuseWorkflowAdaptorElement>
    {
        /// <summary>
        /// Gets the NFuse workflow adaptor with the specified name.
        /// </summary>
        public new NFuseWorkflowAdaptorElement this[string key]
        {
            // BaseGet returns null for a name not in the collection, so callers must check the
            // result rather than expect an exception.
            get { return (NFuseWorkflowAdaptorElement)this.BaseGet(key); }
        }
    }
}
