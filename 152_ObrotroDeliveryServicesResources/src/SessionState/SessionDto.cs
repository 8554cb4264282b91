/*
 * Describes one session: an id attribute, then the server type, launch URL, initial application
 * details and publisher name as ordered elements. Clone copies the strings and the flag directly
 * and copies the nested LaunchIcaDto through the Clone<LaunchIcaDto> helper.
 */
using System;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    [Serializable]
    public class SessionDto : ICloneable
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "servertype", IsNullable = false, Order = 1)]
        public string ServerType { get; set; }
        [XmlElement(ElementName = "launchica", IsNullable = false, Order = 2)]
        public LaunchIcaDto LaunchIca { get; set; }
        [XmlElement(ElementName = "initialapp", IsNullable = false, Order = 3)]
        public string InitialApp { get; set; }
        /// <summary>
        /// This bool is not nullable, so its element is always written, as false by default.
        /// </summary>
        [XmlElement(ElementName = "initialappresourceaggregated", IsNullable = false, Order = 4)]
        public bool InitialAppResourceAggregated { get; set; }
        [XmlElement(ElementName = "initialappresourceid", IsNullable = false, Order = 5)]
        public string InitialAppResourceId { get; set; }
        /// <summary>
        /// Unlike the other elements, this one has IsNullable true, so a null publisher name is
        /// still written, as an element marked xsi:nil.
        /// </summary>
        [XmlElement(ElementName = "publishername", IsNullable = true, Order = 6)]
        public string PublisherName { get; set; }

        public object Clone()
        {
            return new SessionDto
            {
                Id = Id,
                ServerType = ServerType,
                LaunchIca = LaunchIca.Clone<LaunchIcaDto>(),
                InitialApp = InitialApp,
                InitialAppResourceAggregated = InitialAppResourceAggregated,
                InitialAppResourceId = InitialAppResourceId,
                PublisherName = PublisherName
            };
        }
    }
}
