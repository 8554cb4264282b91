using System;
using System.Xml;

namespace Obrotro.DeliveryServices.Xml.Modifier {
    /// <summary>
    /// Indicates that modifying the XML document failed.
    /// </summary>
    public class XmlModifierException : Exception {

        /// <summary>
        /// The details live in Exception.Data rather than fields, so they travel with the exception
        /// to whoever catches it; these keys must stay distinct.
        /// </summary>
        private const string ELEMENT_NAME_DATA = "ELEMENT_NAME";
        private const string NODE_LOCATION_DATA = "NODE_LOCATION";
        private const string ATTRIBUTE_NAME_DATA = "ATTR_NAME";
        private const string ATTRIBUTE_VALUE_DATA = "ATTR_VALUE";

        /// <summary>
        /// Creates the exception with the given message
        /// </summary>
        /// <param name="message">Exception text</param>
        public XmlModifierException(string message) : base(message) { }

        /// <summary>
        /// Creates the exception with the given message and inner exception
        /// </summary>
        /// <param name="message">Exception text</param>
        /// <param name="inner">The exception that caused this one</param>
        public XmlModifierException(string message, Exception inner) : base(message, inner) { }

        public string ElementName {
            // Reads null when the value was never set.
            get { return (string) Data[ELEMENT_NAME_DATA]; }
            set { Data[ELEMENT_NAME_DATA] = value; }
        }
        public NodeLocation NodeLocation {
            get { return (NodeLocation)Data[NODE_LOCATION_DATA]; }
            // On .NET Framework, Data rejects values whose type is not serializable, so
            // NodeLocation must remain serializable.
            set { Data[NODE_LOCATION_DATA] = value; }
        }
        public string AttributeName {
            get { return (string)Data[ATTRIBUTE_NAME_DATA]; }
            set { Data[ATTRIBUTE_NAME_DATA] = value; }
        }
        public string AttributeValue {
            get { return (string)Data[ATTRIBUTE_VALUE_DATA]; }
            set { Data[ATTRIBUTE_VALUE_DATA] = value; }
        }

        /// <summary>
        /// Sets Element name and line data from the node param
        /// </summary>
        public XmlNode Element {
            set {
                ElementName = value.LocalName;
                NodeLocation = value.GetNodeLocation();
            }
        }

        /// <summary>
        /// Sets Name then Value params
        /// </summary>
        public XmlAttribute Attribute {
            set {
                AttributeName = value.LocalName;
                // A null value is stored as an empty string.
                AttributeValue = value.Value ?? "";
            }
        }

        /// <summary>
        /// Sets the Element and Atribute data params so that when we catch the exception we have something chuck in the UI
        /// </summary>
        /// <param name="element">Element for Element and  ElementName and AttribValue</param>
        /// <param name="attrName">Attribute Name value to stuff in exception</param>
        public void SetElementAndAttribute(XmlNode element, string attrName)
        {
            // Fills ElementName and NodeLocation, and throws if element is null.
            Element = element;
            AttributeName = attrName;
            // Null when the node has no attribute collection or lacks this attribute; unlike the
            // Attribute setter, no empty-string substitute is used.
            AttributeValue = element.Attributes != null && element.Attributes[attrName] != null ? element.Attributes[attrName].Value : null;
        }
        
    }
}
