/*
 * Holds a name/value pair as XML string attributes. Both default to empty strings, which remain
 * when the XML omits the attribute.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable]
    public class Property
    {
        public Property()
        {
            Name = string.Empty;
            Value = string.Empty;
        }

        [XmlAttribute(DataType = "string", AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(DataType = "string", AttributeName = "value")]
        public string Value { get; set; }
    }
}
