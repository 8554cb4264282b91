/*
 * Declares the XML shape of an account's details. The two enumerations start at 1 and map each
 * member to lowercase XML text through XmlEnum. AccountDetailsDto nests annotated service records
 * and a metadata block in a fixed element order.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

    #region UpdaterType enumeration

    public enum UpdaterTypeDto
    {
        /// <summary>
        /// The values start at 1, so a default (zero) field matches no named member and has no
        /// mapped XML text.
        /// </summary>
        [XmlEnum("none")]
        None = 1,

        [XmlEnum("merchandisingserver")]
        MerchandisingServer = 2,

        [XmlEnum("obrotro")]
        Obrotro = 3,
    }

    #endregion

    #region TrustValue enumeration

    public enum TrustValueDto
    {
        [XmlEnum("no")]
        No = 1,

        [XmlEnum("yes")]
        Yes = 2,

        [XmlEnum("ask")]
        Ask = 3,
    }

    #endregion

    [Serializable]
    public class AccountDetailsDto
    {
        /// <summary>
        /// The Order values fix the element sequence: updaterType, then annotatedServices, then
        /// metadata.
        /// </summary>
        [XmlElement("updaterType", Order = 1)]
        public UpdaterTypeDto UpdaterType { get; set; }

        [XmlArray("annotatedServices", Order = 2)]
        [XmlArrayItem("annotatedService")]
        public List<AnnotatedServiceRecordDto> AnnotatedServiceRecords { get; set; }

        /// <summary>
        /// Unlike its siblings, metadata is placed explicitly in the accounts namespace.
        /// </summary>
        [XmlElement("metadata", Namespace = Namespaces.Accounts, Order = 3)]
        public ServiceMetadataDto Metadata { get; set; }
    }
}
