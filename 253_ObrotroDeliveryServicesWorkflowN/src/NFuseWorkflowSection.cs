namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    using System.Configuration;

    /// <summary>
    /// XML schema section that is used to configure NFuse workflow adaptors.
    /// </summary>
    public class NFuseWorkflowSection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets the default collection of NFuse workflow adaptors.
        /// </summary>
        /// <value>The default collection of NFuse workflow adaptors.</value>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public NFuseWorkflowAdaptorElementCollection Adaptors
        {
            // The empty property name with IsDefaultCollection lets adaptor elements sit directly
            // inside the section element; the setter must use the same empty key.
            get { return (NFuseWorkflowAdaptorElementCollection)base[""]; }
            set { base[""] = value; }
        }
    }
}
