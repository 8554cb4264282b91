/*
 * Maps a string to and from a single text element named ElementName in Namespace, both of which
 * must be set before either method runs.
 */
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public class StringValueHandler : IXmlValueHandler
    {
        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            writer.WriteStartElement(ElementName, Namespace);
            writer.WriteString((string)value);
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            string retval;
            // An empty element reads as string.Empty, not null; since writing null or empty text
            // also produces an empty element, both come back as empty strings.
            if (reader.IsEmptyElement)
            {
                retval = string.Empty;
                reader.ReadStartElement();
            }
            else
            {
                reader.ReadStartElement();
                retval = reader.ReadString();
                reader.ReadEndElement();
            }
            return retval;
        }

        public string ElementName
        {
            get;
            set;
        }

        public string Namespace
        {
            get;
            set;
        }
    }
}
