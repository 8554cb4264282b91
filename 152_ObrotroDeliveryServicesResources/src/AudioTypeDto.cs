using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The audio quality a launch asks for.
    /// </summary>
    [Serializable]
    public enum AudioTypeDto
    {
        [XmlEnum(Name = "off")]
        Off,
        [XmlEnum(Name = "low")]
        Low,
        [XmlEnum(Name = "medium")]
        Medium,
        [XmlEnum(Name = "high")]
        High
    }
}
