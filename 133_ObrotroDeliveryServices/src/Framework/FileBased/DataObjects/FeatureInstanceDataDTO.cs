/*
 * Holds one name/value pair of a feature instance's data, which XML serialization maps to "name"
 * and "value" elements; Name may never be set to null or empty.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    [Serializable]
    public class FeatureInstanceDataDTO
    {
        public const string NameElement = "name";
        public const string ValueElement = "value";

        /// <summary>
        /// Starts empty rather than null, so the getter never returns null even when no name has
        /// been set.
        /// </summary>
        private string name = String.Empty;

        [XmlElement(ElementName = NameElement, IsNullable = false)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // An empty string is rejected as well as null, and both throw
                // ArgumentNullException.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }
                name = value;
            }
        }

        [XmlElement(ElementName = ValueElement, IsNullable = false)]
        public string Value
        {
            get;
            set;
        }
    }
}
