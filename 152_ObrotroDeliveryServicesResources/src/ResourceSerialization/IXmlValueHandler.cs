using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// Writes one property value as an XML element and reads it back.
    /// </summary>
    public interface IXmlValueHandler
    {
        void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces);

        object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces);
    }
}
