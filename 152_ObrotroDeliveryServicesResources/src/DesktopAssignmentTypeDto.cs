using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// How a desktop is assigned to its user.
    /// </summary>
    [Serializable]
    public enum DesktopAssignmentTypeDto
    {
        [XmlEnum(Name = "shared")]
        Shared,
        [XmlEnum(Name = "assigned")]
        Assigned,
        [XmlEnum(Name = "assignedDynamic")]
        AssignedDynamic,
        [XmlEnum(Name = "assignOnFirstUse")]
        AssignOnFirstUse
    }
}
