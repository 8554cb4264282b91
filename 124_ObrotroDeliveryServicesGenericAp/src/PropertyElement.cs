using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Represents a map between a string key and a list of string values in the configuration data.
    /// key can be either the object name or an arbitrary string.
    /// </summary>
    public class PropertyElement : ConfigurationElement
    {
        #region Constants
        /// <summary>
        /// "key" is the attribute name. Used when creating PropertyElements programmatically
        /// and during serialization.
        /// </summary>
        private const string KeyAttributeName = "key";

        /// <summary>
        /// Values is the default collection, so value items sit directly inside the property
        /// element rather than under a wrapper.
        /// </summary>
        private const string ValuesElementName = "";
        #endregion

        /// <summary>
        /// Gets or sets the Key of the name-value pair (i.e. device-id, label, etc)
        /// </summary>
        [ConfigurationProperty(KeyAttributeName, IsKey=true, IsRequired=true, DefaultValue="_")]
        [PathNameProperty]
        public string Key
        {
            get 
            {
                // Key within PropertyElementCollection; ToDictionary uses it as the dictionary
                // key, so two entries sharing it make that call throw.
                return this[KeyAttributeName] as string;
            }
            set
            {
                this[KeyAttributeName] = value;
            }
        }

        /// <summary>
        /// Gets the collection of values associated with this key
        /// </summary>
     
        [ConfigurationProperty(ValuesElementName, IsDefaultCollection=true)]
        public PropertyValueElementCollection Values
        {
            get
            {
                // Ordered value items; ToDictionary reads them through ToList.
                return this[ValuesElementName] as PropertyValueElementCollection;
            }
            set
            {
                this[ValuesElementName] = value;
            }
        }        
    }
}
