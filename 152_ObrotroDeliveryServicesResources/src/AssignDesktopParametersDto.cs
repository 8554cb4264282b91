/*
 * Carries the client name and address sent as parameters when a desktop is assigned, and is
 * serialized by XmlSerializer under a root element in the 1-0 namespace. Each optional element is
 * written only when its value is non-null.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot(ElementName = ROOT_ELEMENT, Namespace = ASSIGN_DESKTOP_PARAMETERS_NAMESPACE)]
    public class AssignDesktopParametersDto : IClientParameters
    {
        internal const string ASSIGN_DESKTOP_PARAMETERS_NAMESPACE = "http://obrotro.com/delivery-services/1-0/assigndesktopparams";
        internal const string ROOT_ELEMENT = "assigndesktopparams";

        [XmlElement(ElementName = "clientName", Order = 2)]
        public string ClientName { get; set; }

        /// <summary>
        /// XmlSerializer checks a public bool named after a member plus Specified to decide whether
        /// to write that member, so a null ClientName produces no clientName element.
        /// </summary>
        [XmlIgnore]
        public bool ClientNameSpecified
        {
            get
            {
                return ClientName != null;
            }
        }

        [XmlElement(ElementName = "clientAddress", Order = 3)]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified
        {
            get
            {
                return ClientAddress != null;
            }
        }

        [XmlIgnore]
        public string DeviceId
        {
            get
            {
                return null;
            }
        }
    }
}
