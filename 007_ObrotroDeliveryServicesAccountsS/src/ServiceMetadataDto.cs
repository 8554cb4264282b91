/*
 * Holds the plugin names, trust settings and properties attached to an account's details or to an
 * annotated service, each as a wrapped XML list.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

    /// <summary>
    /// This represents the ancillary metadata associated with a AnnotatedService.
    /// </summary>
    [Serializable]
    public class ServiceMetadataDto
    {
        [XmlArray("plugins", Order = 1)]
        [XmlArrayItem("plugin")]
        public List<string> Plugins { get; set; }

        /// <summary>
        /// These attributes are listed in a different order from the other lists, but that has no
        /// effect: Order = 2 still places trustSettings between plugins and properties.
        /// </summary>
        [XmlArrayItem("trustSetting")]
        [XmlArray("trustSettings", Order = 2)]
        public List<TrustSettingDto> TrustSettings { get; set; }

        [XmlArray("properties", Order = 3)]
        [XmlArrayItem("property")]
        public List<SimplePropertyDto> Properties { get; set; }
    }
}
