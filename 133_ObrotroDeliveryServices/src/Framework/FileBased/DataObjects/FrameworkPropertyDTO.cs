/*
 * Holds one name/value pair for XML serialization as "name" and "value" child elements, with a
 * required name and an optional value.
 */
namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class FrameworkPropertyDTO
    {   
        public const String NameElement = "name";
        public const String ValueElement = "value";

        
        /// <summary>
        /// Starts empty, not null, so a new instance has a name the setter itself would reject.
        /// </summary>
        string name = String.Empty;
        string propertyValue;
        [XmlElement(ElementName = NameElement, IsNullable=false)]
        public String Name
        {
            get { return name; }
            set
            {
                // Null and empty both throw, so reading an empty name element fails.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }
                name = value;
            }
        }

        /// <summary>
        /// A null value is written as an xsi:nil element rather than left out.
        /// </summary>
        [XmlElement(ElementName = ValueElement, IsNullable = true)]
        public String Value
        {
            get { return propertyValue; }
            set { propertyValue = value; }
        }
    }
}
