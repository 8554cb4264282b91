using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// How complete an enumeration was. The XML names are the lower-case member names, as the enumeration attribute handler writes them.
    /// </summary>
    [Serializable]
    public enum EnumerationResultTypeDto
    {
        [XmlEnum(Name = "empty")]
        Empty,
        [XmlEnum(Name = "partial")]
        Partial,
        [XmlEnum(Name = "complete")]
        Complete,
        [XmlEnum(Name = "full")]
        Full,
        [XmlEnum(Name = "fullwithfallback")]
        FullWithFallback,
        [XmlEnum(Name = "hostedresourcecacheonly")]
        HostedResourceCacheOnly
    }
}
