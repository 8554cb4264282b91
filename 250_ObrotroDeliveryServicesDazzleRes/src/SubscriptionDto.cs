/*
 * XML form of one subscription: a subscription root with subscriptionid, resourceid, status and
 * data children in that order. The data element wraps one property element per entry.
 * SubscriptionsDto uses this type for its items. Clone copies the scalar members and passes
 * Properties to CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = "subscription", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionDto : ICloneable
    {
        internal const string RootElement = "subscription";
        private const string SubscriptionIdElement = "subscriptionid";
        private const string ResourceIdElement = "resourceid";
        private const string StatusElement = "status";
         
        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        [XmlElement(ResourceIdElement, Order = 2)]
        public string ResourceId { get; set; }

        /// <summary>
        /// Status is a non-nullable enum, so it is always written. If it was never set it holds 0,
        /// which is Unsubscribed and appears in the XML as notSubscribed.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }
        
        [XmlArray("data", Order = 4)]
        [XmlArrayItem("property")]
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
            return new SubscriptionDto
            {
                SubscriptionId = SubscriptionId,
                ResourceId = ResourceId,
                Status = Status,
                Properties = CopyUtilities.CloneList(Properties)
            };
        }
    }
}
