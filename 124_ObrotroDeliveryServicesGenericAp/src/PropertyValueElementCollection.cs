using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents a collection of PropertyValueElement.
    /// </summary>
    [ConfigurationCollection(typeof(PropertyValueElement))]
    [OrderedCollection]
    public class PropertyValueElementCollection : ConfigurationElementCollection<PropertyValueElement, PropertyValueElement>
    {
        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"/> to return the key for.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> that acts as the key for the specified <see cref="T:System.Configuration.ConfigurationElement"/>.
        /// </returns>
        protected override PropertyValueElement GetElementKey(PropertyValueElement element)
        {
            // The element itself serves as its key, so items need no key attribute.
            return element;
        }

        /// <summary>
        /// Gets the configuration values as a list of strings.
        /// </summary>
        /// <returns>A list of the values in the collection</returns>
        public List<string> ToList()
        {
            // Returns a new list of values in the order Entries yields them; an empty collection
            // gives an empty list.
            return Entries().Select(propertyValueElement => propertyValueElement.Value).ToList();
        }
    }
}
