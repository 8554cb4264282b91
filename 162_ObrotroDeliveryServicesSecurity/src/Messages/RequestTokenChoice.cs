using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// One authentication protocol and the location that serves it.
    /// </summary>
    public class RequestTokenChoice
    {
        public const string ProtocolElementName = "protocol";

        public const string LocationElementName = "location";

        [XmlElement(ElementName = ProtocolElementName)]
        public string Protocol { get; set; }

        [XmlElement(ElementName = LocationElementName)]
        public string Location { get; set; }
    }
}
