using System.Configuration;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Configuration element for Delivery Services localisation configuration in
    /// web.config or app.config files.
    /// </summary>
    public class LocalisationConfigSection:ConfigurationSection
    {
        private const string ResourceSetsElementName = "resourceSets";

        /// <summary>
        /// The Resource Files configuration element.
        /// </summary>
        [ConfigurationProperty(ResourceSetsElementName, IsDefaultCollection = true, IsRequired = true)]
        public LocalisedResxConfigCollection ResxConfigCollection
        {
            get
            {
                // IsDefaultCollection lets entries appear directly inside the section element;
                // IsRequired means the section must contain them.
                return this[LocalisationConfigSection.ResourceSetsElementName] as LocalisedResxConfigCollection;
            }
        }
    }
}
