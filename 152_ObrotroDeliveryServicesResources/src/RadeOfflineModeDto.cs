using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Whether a streamed application may run offline.
    /// </summary>
    [Serializable]
    public enum RadeOfflineModeDto
    {
        [XmlEnum(Name = "none")]
        None,
        [XmlEnum(Name = "trial")]
        Trial,
        [XmlEnum(Name = "always")]
        Always
    }
}
