/*
 * XML data contract for one endpoint: an id attribute, then a url element, then a capabilities
 * list of capability elements, in the endpoints namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Mvc.Contract
{
    [Serializable]
    [XmlRoot(ElementName = RootElement, Namespace = EndpointsDto.EndpointsNamespace)]
    public class EndpointDto : ICloneable
    {
        public const string RootElement = "endpoint";
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlElement("url", Order = 1)]
        public string Url { get; set; }
        [XmlArray("capabilities", Order = 2)]
        [XmlArrayItem("capability")]
        public List<string> Capabilities { get; set; }

        /// <summary>
        /// The copy gets its own capabilities list, so adding to or removing from it leaves the
        /// original unchanged; a null list stays null.
        /// </summary>
        public object Clone()
        {
            return new EndpointDto()
            {
                Id = Id,
                Url = Url,
                Capabilities = Capabilities == null ? null : new List<string>(Capabilities)
            };
        }
    }
}
