/*
 * Describes the session query a client sends, holding its name, device id, address, tickets and
 * two filters under a sessionParams root. Every element has a fixed Order, and Clone copies the
 * fields directly except the ticket list, which goes through CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters
{
    [Serializable]
    [XmlRoot(ElementName = "sessionParams", Namespace = Namespace)]
    public class SessionParametersDto : ICloneable, IClientParameters
    {
        protected internal const string Namespace = "http://obrotro.com/delivery-services/1-0/sessionparams";
        
        /// <summary>
        /// With IsNullable false, a null string here is left out of the output instead of being
        /// written as a nil element.
        /// </summary>
        [XmlElement(ElementName = "clientName", IsNullable = false, Order = 1)]
        public string ClientName { get; set; }
        [XmlElement(ElementName = "deviceId", IsNullable = false, Order = 2)]
        public string DeviceId { get; set; }
        /// <summary>
        /// The two booleans are not nullable, so they are always written, as false when unset.
        /// </summary>
        [XmlElement(ElementName = "includeActiveSessions", IsNullable = false, Order = 3)]
        public bool IncludeActiveSessions { get; set; }
        [XmlArray(ElementName = "tickets", IsNullable = false, Order = 4)]
        [XmlArrayItem(ElementName = "ticket")]
        public List<string> Tickets { get; set; }
        [XmlElement(ElementName = "appSessionsOnly", IsNullable = false, Order = 5)]
        public bool AppSessionsOnly { get; set; }
        [XmlElement(ElementName = "clientAddress", IsNullable = false, Order = 6)]
        public string ClientAddress { get; set; }

        public object Clone()
        {
            return new SessionParametersDto
            {
                ClientName = ClientName,
                DeviceId = DeviceId,
                IncludeActiveSessions = IncludeActiveSessions,
                Tickets = Tickets.CloneList(),
                AppSessionsOnly = AppSessionsOnly,
                ClientAddress = ClientAddress
            };
        }
    }
}
