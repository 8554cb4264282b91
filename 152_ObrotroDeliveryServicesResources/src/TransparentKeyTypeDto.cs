using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Where Windows key combinations are passed through to.
    /// </summary>
    [Serializable]
    public enum TransparentKeyTypeDto
    {
        [XmlEnum(Name = "off")]
        Off,
        [XmlEnum(Name = "local")]
        Local,
        [XmlEnum(Name = "full")]
        Full
    }
}
