/*
 * A single value entry of a property list, held as one string attribute.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents a PropertyValueElement.
    /// </summary>
    public class PropertyValueElement : ConfigurationElement
    {
        private const string ValueAttributeName = "value";

        /// <summary>
        /// Gets/sets the Value.
        /// </summary>
        [ConfigurationProperty(ValueAttributeName, IsRequired = true, IsKey = false)]
        public string Value
        {
            get
            {
                // Returns null when the attribute holds no string; IsKey is false because the
                // owning collection keys each entry by the element itself.
                return this[ValueAttributeName] as string;
            }
            set
            {
                this[ValueAttributeName] = value;
            }
        }
    }
}
