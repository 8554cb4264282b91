/*
 * Reads and writes one object of type T as an element named ElementName in Namespace, through an
 * XmlSerializer built once in the constructor that supplies the root name and namespace for both
 * directions.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public class DtoValueHandler<T> : IXmlValueHandler
    {
        public string Namespace { get; private set; }
        public string ElementName { get; private set; }
        private readonly XmlSerializer serializer;

        public DtoValueHandler(string nameSpace, string elementName)
        {
            Namespace = nameSpace;
            ElementName = elementName;

            var xmlRootAttribute = new XmlRootAttribute(ElementName);
            serializer = new XmlSerializer(typeof (T), null, new Type[0], xmlRootAttribute, Namespace);
        }

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            serializer.Serialize(writer, value, namespaces);
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            // An empty element yields default(T), which is null for a reference type, instead of
            // an object with default members; the start tag is still consumed so the reader moves
            // past it.
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                return default(T);
            }
            
            return serializer.Deserialize(reader);
        }
    }
}
