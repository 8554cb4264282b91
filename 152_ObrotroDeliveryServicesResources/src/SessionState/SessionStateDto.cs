/*
 * Reports the result of a session enumeration as an enumeration attribute plus a sessions list of
 * session elements under a sessionState root; Clone copies the enum and passes the list through
 * CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    [Serializable]
    [XmlRoot(ElementName = "sessionState", Namespace = Namespace)]
    public class SessionStateDto : ICloneable
    {
        protected internal const string Namespace = "http://obrotro.com/delivery-services/1-0/sessionstate";

        [XmlAttribute(AttributeName = "enumeration")]
        public EnumerationResultTypeDto Enumeration { get; set; }
        /// <summary>
        /// With IsNullable false, a null Sessions list is left out entirely instead of being
        /// written as nil.
        /// </summary>
        [XmlArray(ElementName = "sessions", IsNullable = false, Order = 1)]
        [XmlArrayItem(ElementName = "session")]
        public List<SessionDto> Sessions { get; set; }

        public object Clone()
        {
            return new SessionStateDto
            {
                Enumeration = Enumeration,
                Sessions = Sessions.CloneList()
            };
        }
    }
}
