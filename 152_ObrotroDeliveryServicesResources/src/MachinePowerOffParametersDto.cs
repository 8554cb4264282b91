/*
 * Carries the client name and address sent with a machine power-off request under its own root
 * element and namespace, and writes each one only when it is non-null.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    [XmlRoot(ElementName = ROOT_ELEMENT, Namespace = MACHINE_POWER_OFF_PARAMETERS_NAMESPACE)]
    public class MachinePowerOffParametersDto : IClientParameters
    {
        internal const string MACHINE_POWER_OFF_PARAMETERS_NAMESPACE = "http://obrotro.com/delivery-services/1-0/machinepoweroffparams";
        internal const string ROOT_ELEMENT = "machinepoweroffparams";

        [XmlElement(ElementName = "clientName", Order = 2)]
        public string ClientName { get; set; }

        [XmlIgnore]
        public bool ClientNameSpecified
        {
            get { return ClientName != null; }
        }

        [XmlElement(ElementName = "clientAddress", Order = 3)]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified
        {
            get { return ClientAddress != null; }
        }

        /// <summary>
        /// Meets IClientParameters without a device id: the getter returns null and the property is
        /// never serialized.
        /// </summary>
        [XmlIgnore]
        public string DeviceId
        {
            get { return null; }
        }
    }
}
