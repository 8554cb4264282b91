/*
 * Lists the display modes a launch may ask for; XmlSerializer writes and reads each mode by its
 * XmlEnum name, for example LargeIcon as "largeIcon".
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// How the launched session is displayed.
    /// </summary>
    [Serializable]
    public enum DisplayTypeDto
    {
        [XmlEnum(Name = "seamless")]
        Seamless,
        [XmlEnum(Name = "percent")]
        Percent,
        [XmlEnum(Name = "absolute")]
        Absolute,
        [XmlEnum(Name = "fullscreen")]
        Fullscreen,
        [XmlEnum(Name = "pool")]
        Pool,
        [XmlEnum(Name = "largeIcon")]
        LargeIcon
    }
}
