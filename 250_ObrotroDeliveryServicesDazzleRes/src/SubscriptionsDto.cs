/*
 * A list of SubscriptionDto written as repeated subscription elements directly under a
 * subscriptions root, with no wrapper element. Clone passes the list to CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = "subscriptions", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionsDto : ICloneable
    {
        private const string RootElement = "subscriptions";

        [XmlElement("subscription")]
        public List<SubscriptionDto> Subscriptions { get; set; }

        public object Clone()
        {
            return new SubscriptionsDto { Subscriptions = CopyUtilities.CloneList(Subscriptions) };
        }
    }
}
