/*
 * Returns a node's recorded location through its owner document, or null when that owner isn't an
 * XmlDocumentWithLineInfo.
 */
using System.Xml;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public static class XmlDocumentWithLineInfoExtensions
    {
        public static NodeLocation GetNodeLocation(this XmlNode xmlNode)
        {
            return xmlNode.OwnerDocument is XmlDocumentWithLineInfo ? ((XmlDocumentWithLineInfo) xmlNode.OwnerDocument).GetNodeLocation(xmlNode) : null;
        }
    }
}
