using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// The format an image link serves.
    /// </summary>
    [Serializable]
    public enum ImageFormatDto
    {
        [XmlEnum(Name = "none")]
        None,
        [XmlEnum(Name = "ico")]
        Ico,
        [XmlEnum(Name = "thumbnail")]
        Thumbnail
    }
}
