using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A specialisation of <see cref="ConfigurationElement"/> for the localisation resource data in the configuration file
    /// </summary>
    /// <remarks>
    /// This element contains all the information about a single resource file to be loaded including the resource path and a 
    /// prefix to be used by the resources
    /// </remarks>
    public class LocalisedResxConfig : ConfigurationElement
    {
        /// <summary>
        /// The attribute name for prefix
        /// </summary>
        public const string PrefixAttributeName = "prefix";

        /// <summary>
        /// The attribute name for the resource path
        /// </summary>
        public const string ResourcePathAttributeName = "resourcePath";

        /// <summary>
        /// Gets or sets the prefix string to attach for this group of resources
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(PrefixAttributeName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Prefix
        {
            get
            {
                // Lookups split keys on ':' and need exactly two parts, so a prefix containing ':'
                // can never be matched. The default is "_".
                return this[PrefixAttributeName] as string;
            }

            set
            {
                this[PrefixAttributeName] = value;
            }
        }

        /// <summary>
        /// Gets or sets the ResX Path.
        /// </summary>
        [ConfigurationProperty(ResourcePathAttributeName, IsRequired = true)]
        public string ResourcePath
        {
            get
            {
                // Resolved relative to the configuration file folder; the last segment is the base
                // name, without ".resx".
                return this[ResourcePathAttributeName] as string;
            }

            set
            {
                this[ResourcePathAttributeName] = value;
            }
        }
    }
}
