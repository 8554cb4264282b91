/*
 * Reports whether a machine power-off worked, as a status attribute on the machinepoweroff root
 * plus an errorid element only when ErrorId is set.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot("machinepoweroff", Namespace = Namespace)]
    public class MachinePowerOffResultDto
    {
        internal const string Namespace = "http://obrotro.com/delivery-services/1-0/machinepoweroff";

        [Serializable]
        public enum MachinePowerOffStatus
        {
            /// <summary>
            /// Numbering starts at 1, so the default 0 is not a member.
            /// </summary>
            [XmlEnum(Name = "success")]
            Success = 1,
            [XmlEnum(Name = "failure")]
            Failure = 2
        }

        /// <summary>
        /// The success result leaves ErrorId null, so no errorid element is written.
        /// </summary>
        public static MachinePowerOffResultDto CreateSuccessfulPowerOffResult()
        {
            return new MachinePowerOffResultDto { Status = MachinePowerOffStatus.Success };
        }

        /// <summary>
        /// A null errorId gives a failure result with no errorid element.
        /// </summary>
        public static MachinePowerOffResultDto CreateFailedPowerOffResult(string errorId)
        {
            return new MachinePowerOffResultDto { Status = MachinePowerOffStatus.Failure, ErrorId = errorId };
        }

        [XmlAttribute(AttributeName = "status")]
        public MachinePowerOffStatus Status { get; set; }

        [XmlElement(ElementName = "errorid")]
        public string ErrorId { get; set; }

        [XmlIgnore]
        public bool ErrorIdSpecified
        {
            get { return ErrorId != null; }
        }
    }
}
