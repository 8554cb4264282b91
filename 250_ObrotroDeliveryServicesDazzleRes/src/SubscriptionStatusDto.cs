/*
 * States of a single subscription and their XML names. Some C# names differ from their XML text,
 * for example Unsubscribed is written as notSubscribed.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public enum SubscriptionStatusDto
    {
        /// <summary>
        /// This is the first member, value 0, so it is the status of any DTO whose Status was never
        /// set.
        /// </summary>
        [XmlEnum(Name = "notSubscribed")]
        Unsubscribed,
        [XmlEnum(Name = "subscribed")]
        Subscribed,
        [XmlEnum(Name = "pending")]
        Pending,
        [XmlEnum(Name = "approved")]
        Approved,
        [XmlEnum(Name = "denied")]
        Denied,
        [XmlEnum(Name = "pendingUnsubscribe")]
        PendingUnsubscribe,
        [XmlEnum(Name = "subscribedPendingUnsubscribe")]
        SubscribedPendingUnsubscribe,
        // A status only some callers name: a subscribed resource that is also installed.
        [XmlEnum(Name = "installed")]
        Installed
    }
}
