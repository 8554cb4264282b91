/*
 * Pairs one service record with its metadata, and each element is qualified by its own namespace.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;

    using System.Xml;
    using System.Xml.Serialization;

    using Obrotro.DeliveryServices.ServiceRecords.Configuration;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

    [Serializable]
    public class AnnotatedServiceRecordDto
    {
        /// <summary>
        /// The Service element keeps the service records namespace and its capitalised name, unlike
        /// the lowercase accounts elements around it.
        /// </summary>
        [XmlElement("Service", Namespace = Namespaces.ServiceRecords, Order = 1)]
        public serviceListType ServiceRecord { get; set; }

        [XmlElement("metadata", Namespace = Namespaces.Accounts, Order = 2)]
        public ServiceMetadataDto Metadata { get; set; }
    }
}
