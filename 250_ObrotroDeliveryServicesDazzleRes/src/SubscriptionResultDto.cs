/*
 * XML form of a subscription result: a subscriptionResult root with the same four children in the
 * same order as SubscriptionDto (subscriptionid, resourceid, status, then data holding property
 * elements). Clone copies the scalar members and passes Properties to CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = "subscriptionResult", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionResultDto : ICloneable
    {
        internal const string RootElement = "subscriptionResult";
        private const string SubscriptionIdElement = "subscriptionid";
        private const string ResourceIdElement = "resourceid";
        private const string StatusElement = "status";

        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        [XmlElement(ResourceIdElement, Order = 2)]
        public string ResourceId { get; set; }

        /// <summary>
        /// Status is a non-nullable enum, so it is always written. An unset value is 0, which is
        /// Unsubscribed and appears as notSubscribed.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        [XmlArrayItem("property")]
        [XmlArray("data", Order = 4)]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        /// <summary>
        /// Reports whether Properties is non-null. XmlIgnore keeps this flag out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get
            {
                if (Properties != null)
                    return true;

                return false;
            }
        }

        public object Clone()
        {
            return new SubscriptionResultDto
            {
                SubscriptionId = SubscriptionId,
                ResourceId = ResourceId,
                Status = Status,
                Properties = CopyUtilities.CloneList(Properties)
            };
        }
    }
}
