/*
 * The three kinds of subscription update, written in lowercase XML; an unset value is Subscribe.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public enum SubscriptionUpdateTypeDto
    {
        [XmlEnum(Name = "subscribe")]
        Subscribe,
        [XmlEnum(Name = "unsubscribe")]
        Unsubscribe,
        [XmlEnum(Name = "update")]
        Update
    }
}
