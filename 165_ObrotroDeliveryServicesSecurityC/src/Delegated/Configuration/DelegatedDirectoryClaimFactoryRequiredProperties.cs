using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    /// <summary>
    /// Collection of RequiredPropertyElement elements
    /// </summary>
    [ConfigurationCollection(typeof(RequiredPropertyElement))]
    public class RequiredPropertyCollection : ConfigurationElementCollection<string, RequiredPropertyElement>
    {
        /// <summary>
        /// Convert this strongly typed collection to a normal array of strings
        /// </summary>
        /// <returns>String array of required properties.</returns>
        public string[] ToArray()
        {
            // Order follows the configuration order; since the property name is the key, each
            // property appears once.
            return this.Cast<RequiredPropertyElement>()
                       .Select(requiredPropertyElement => requiredPropertyElement.RequiredProperty)
                       .ToArray();
        }
    }

    /// <summary>
    /// Represents a directory property that should be returned to the client for consumption
    /// Also declares a configuration section for parsing this entry correctly
    /// </summary>
    public class RequiredPropertyElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the required property (key and required property)
        /// </summary>
        public const string PropertyAttribute = "property";

        /// <summary>
        /// Gets or sets The directory property
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(PropertyAttribute, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string RequiredProperty
        {
            get
            {
                return (string)this[PropertyAttribute];
            }
            set
            {
                this[PropertyAttribute] = value;
            }
        }
    }
}
