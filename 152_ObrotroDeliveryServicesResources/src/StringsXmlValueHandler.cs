using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public class StringsXmlValueHandler : IXmlValueHandler
    {
        public string Namespace { get; set; }
        public string ElementName { get; set; }
        public string ItemElementName { get; set; }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            List<string> strList = value as List<string>;
            // A null or empty list, or a value that is not a List<string>, writes no wrapper at
            // all.
            if (null == strList || 0 == strList.Count)
            {
                return;
            }
            writer.WriteStartElement(ElementName, Namespace);
            foreach (string str in strList)
            {
                writer.WriteStartElement(ItemElementName, Namespace);
                writer.WriteString(str);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            var retval = new List<string>();
            // An empty wrapper reads as an empty list, and there is no end tag to consume.
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement();
            }
            else
            {
                reader.ReadStartElement();
                // Whitespace is skipped; reading stops at the first content node that is not an
                // item element in Namespace. Any other child then makes ReadEndElement throw.
                while (reader.MoveToContent() == XmlNodeType.Element &&
                       reader.LocalName == ItemElementName &&
                       reader.NamespaceURI == Namespace)
                {
                    reader.ReadStartElement(ItemElementName, Namespace);
                    // ReadString takes the item's text, and items are added in document order.
                    retval.Add(reader.ReadString());
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
            return retval;
        }
    }
}
