/*
 * Maps a nullable boolean to and from a single XML element named by ElementName in Namespace,
 * writing lowercase text and reading an empty element back as null.
 */
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public class BoolValueHandler : IXmlValueHandler
    {
        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            writer.WriteStartElement(ElementName, Namespace);
            // bool.ToString gives True or False; lowering it yields the xsd:boolean forms true and
            // false.
            writer.WriteString(value.ToString().ToLower());
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            bool? retval;

            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                return null;
            }
            else
            {
                reader.ReadStartElement();

                string str = reader.ReadString();

                reader.ReadEndElement();

                // bool.Parse accepts true or false in any letter case and throws FormatException
                // on other text, such as 1.
                retval = str != null ? bool.Parse(str) : null;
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
