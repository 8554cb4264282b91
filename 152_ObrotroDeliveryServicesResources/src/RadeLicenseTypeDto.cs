using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The licence a streamed application is given under.
    /// </summary>
    [Serializable]
    public enum RadeLicenseTypeDto
    {
        [XmlEnum(Name = "licenseOrder")]
        LicenseOrder,
        [XmlEnum(Name = "namedUser")]
        NamedUser,
        [XmlEnum(Name = "pendingLicense")]
        PendingLicense,
        [XmlEnum(Name = "tokenPool")]
        TokenPool
    }
}
