/*
 * Wraps a single status attribute on a sessionResult root in its own namespace, and Clone copies
 * that one value.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult
{
    [Serializable]
    [XmlRoot(ElementName = "sessionResult", Namespace = Namespace)]
    public class SessionResultDto : ICloneable
    {
        protected internal const string Namespace = "http://obrotro.com/delivery-services/1-0/sessionresult";

        /// <summary>
        /// Status is a non-nullable enum, so the attribute is always written, even when it was
        /// never set.
        /// </summary>
        [XmlAttribute(AttributeName = "status")]
        public SessionResultStatusDto Status { get; set; }

        public object Clone()
        {
            return new SessionResultDto
            {
                Status = Status
            };
        }
    }
}
