using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The colour depth a launch asks for.
    /// </summary>
    [Serializable]
    public enum ColorDepthTypeDto
    {
        [XmlEnum(Name = "color16")]
        Color16,
        [XmlEnum(Name = "color256")]
        Color256,
        [XmlEnum(Name = "high")]
        High,
        [XmlEnum(Name = "true")]
        True
    }
}
