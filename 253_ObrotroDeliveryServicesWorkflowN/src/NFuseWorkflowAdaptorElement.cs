namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// XML schema element that is used to configure an NFuse workflow adaptor.
    /// </summary>
    public class NFuseWorkflowAdaptorElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the XML schema attribute
        /// </summary>
        public const string NameAttributeName = "name";

        /// <summary>
        /// Name of the XML schema attribute
        /// </summary>
        public const string PriorityAttributeName = "priority";

        /// <summary>
        /// Gets or sets the name of the NFuse workflow adaptor.
        /// </summary>
        /// <value>The path name of the NFuse workflow adaptor.</value>
        [ConfigurationProperty(NameAttributeName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name 
        { 
            // Read and written under NameAttributeName, which is also the collection key because
            // of IsKey; renaming the constant changes the XML attribute every config file must
            // use.
            get { return (string)base[NameAttributeName]; } 
            set { base[NameAttributeName] = value; } 
        }

        /// <summary>
        /// Gets or sets the priority (weighting) of the NFuse workflow adaptor.
        /// </summary>
        /// <value>The priority (weighting) of the NFuse workflow adaptor.</value>
        [ConfigurationProperty(PriorityAttributeName, IsRequired = false, DefaultValue = 0)]
        public int Priority 
        { 
            // An omitted priority attribute yields the declared default 0, so this unboxing cast
            // still sees an int.
            get { return (int)base[PriorityAttributeName]; } 
            set { base[PriorityAttributeName] = value; } 
        }
    }
}
