/*
 * Holds an optional hostname and assignment type for a desktop, writes each element only when it
 * has a value, and can copy itself field by field.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class DesktopInfoDto
    {
        [XmlElement("hostname", Order = 1)]
        public string Hostname { get; set; }

        [XmlIgnore]
        public bool HostnameSpecified
        {
            get { return Hostname != null; }
        }

        [XmlElement("assignmenttype", Order = 2)]
        public DesktopAssignmentTypeDto? AssignmentType { get; set; }

        [XmlIgnore]
        public bool AssignmentTypeSpecified
        {
            get { return AssignmentType.HasValue; }
        }

        /// <summary>
        /// Both fields are a string and a nullable value, so assigning them directly gives an
        /// independent copy.
        /// </summary>
        public object Clone()
        {
            return new DesktopInfoDto
            {
                Hostname = this.Hostname, 
                AssignmentType = this.AssignmentType
            };
        }
    }
}
