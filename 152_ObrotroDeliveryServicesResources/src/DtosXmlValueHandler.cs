/*
 * Reads and writes a List<T> as a wrapper element named ElementName whose children are items named
 * ItemElementName, each handled by one XmlSerializer whose root is the item name. Writing emits
 * the wrapper and then one serialized item per entry; reading walks the children in order and
 * deserializes each one into a new list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public class DtosXmlValueHandler<T> : IXmlValueHandler
    {
        private readonly XmlSerializer serializer;

        public string ElementName { get; private set; }
        public string Namespace { get; private set; }
        public string ItemElementName { get; private set; }

        public DtosXmlValueHandler(string nameSpace, string elementName, string itemElementName)
        {
            Namespace = nameSpace;
            ElementName = elementName;
            ItemElementName = itemElementName;

            var xmlRootAttribute = new XmlRootAttribute(ItemElementName);
            serializer = new XmlSerializer(typeof (T), null, new Type[0], xmlRootAttribute, Namespace);
        }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            var strList = value as List<T>;
            // A null list, an empty list or a value that is not a List<T> writes nothing at all,
            // not even an empty wrapper.
            if (null == strList || 0 == strList.Count)
            {
                return;
            }

            writer.WriteStartElement(ElementName, Namespace);
            foreach (T str in strList)
            {
                serializer.Serialize(writer, str, namespaces);
            }
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            // The flag is read before ReadStartElement, which moves past the start tag; an empty
            // wrapper has no end tag to read.
            bool isEmptyElement = reader.IsEmptyElement;
            var retval = new List<T>();
            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    // Deserialize consumes one whole child element and throws
                    // InvalidOperationException if its name or namespace is not the item root.
                    retval.Add((T)serializer.Deserialize(reader));
                }
                reader.ReadEndElement();
            }
            return retval;
        }
    }
}
