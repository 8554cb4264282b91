/*
 * Lists offline modes that XmlSerializer writes under the lowercase XmlEnum names; numbering
 * starts at 1, so a default zero matches no member.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    [Serializable]
    public enum RadeOfflineMode
    {
        [XmlEnum(Name = "none")]
        None = 1,
        [XmlEnum(Name = "immediate")]
        Immediate = 2,
        [XmlEnum(Name = "launch")]
        Launch = 3,

        // Modes that only some callers name.
        [XmlEnum(Name = "always")]
        Always = 4,
        [XmlEnum(Name = "trial")]
        Trial = 5,
    }
}
