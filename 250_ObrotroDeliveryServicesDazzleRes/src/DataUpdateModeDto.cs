/*
 * Data update modes for the updateDataMode attribute of SubscriptionUpdateDto; an unset value
 * means Merge.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public enum DataUpdateModeDto
    {
        [XmlEnum(Name = "merge")]
        Merge,
        [XmlEnum(Name = "replace")]
        Replace,
    }
}
