using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    /// <summary>
    /// DTO representing framework property.
    /// </summary>
    [Serializable]
    public class FrameworkPropertyDTO
    {
        /// <summary>
        /// Element name for the Name property - "name".
        /// </summary>
        public const string NameElement = "name";

        /// <summary>
        /// Element name for the Value property - "value".
        /// </summary>
        public const string ValueElement = "value";

        /// <summary>
        /// Starts as empty, but the setter refuses empty. Any deserialized property must therefore
        /// carry a non-empty name.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Name of the property.
        /// </summary>
        [XmlElement(ElementName = NameElement, IsNullable = false)]
        public string Name { get { return _name; } set { if (string.IsNullOrEmpty(value)) {throw new ArgumentNullException();}
            // An empty or missing name element during deserialization throws, and the whole Read
            // fails with InvalidOperationException.
            _name = value; } }
 
        /// <summary>
        /// Value of the property.
        /// </summary>
        [XmlElement(ElementName = ValueElement, IsNullable = true)]
        public string Value { get; set; }
    }
}
