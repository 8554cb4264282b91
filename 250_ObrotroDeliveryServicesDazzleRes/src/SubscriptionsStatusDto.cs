/*
 * States for the subscriptionsstatus attribute. Numbering starts at 1, so the default value 0
 * matches no member.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public enum SubscriptionsStatusDto
    {
        [XmlEnum(Name = "disabled")]
        Disabled = 1,
        [XmlEnum(Name = "enabled")]
        Enabled,
        [XmlEnum(Name = "unavailable")]
        Unavailable
    }
}
