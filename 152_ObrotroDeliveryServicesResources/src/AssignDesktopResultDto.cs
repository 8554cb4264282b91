/*
 * Models the XML reply to a desktop assignment request, with the status and machine name as
 * attributes of an assigndesktop root and an optional errorid child element. Each factory method
 * fills only the fields that match its status and leaves the others null.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot(ElementName = "assigndesktop", Namespace = Namespace)]
    public class AssignDesktopResultDto
    {
        internal const string Namespace = "http://obrotro.com/delivery-services/1-0/assigndesktop";

        [Serializable]
        public enum AssignDesktopStatus
        {
            /// <summary>
            /// Success is pinned to 1, so Failure becomes 2 and the default value 0 matches neither
            /// named member.
            /// </summary>
            [XmlEnum("success")]
            Success = 1, 

            [XmlEnum("failure")]
            Failure
        }

        public static AssignDesktopResultDto CreateSuccessfulResult(string netbiosName)
        {
            return new AssignDesktopResultDto
            {
                Status = AssignDesktopStatus.Success, 
                NetbiosName = netbiosName
            };
        }

        public static AssignDesktopResultDto CreateFailedResult(string errorId)
        {
            return new AssignDesktopResultDto
            {
                Status = AssignDesktopStatus.Failure, 
                ErrorId = errorId
            };
        }

        [XmlAttribute(AttributeName = "netbiosname")]
        public string NetbiosName { get; set; }

        [XmlAttribute(AttributeName = "status")]
        public AssignDesktopStatus Status { get; set; }

        [XmlElement(ElementName = "errorid")]
        public string ErrorId { get; set; }

        /// <summary>
        /// This checks ErrorId for null, so a successful result built by the factory carries no
        /// errorid element.
        /// </summary>
        [XmlIgnore]
        public bool ErrorIdSpecified
        {
            get { return ErrorId != null; }
        }
    }
}
