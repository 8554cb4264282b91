using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents an account's reference to a service record, with the metadata the account adds to it.
    /// </summary>
    public class AnnotatedServiceRecordElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the serviceRef attribute.
        /// </summary>
        private const string ServiceRefAttributeName = "serviceRef";

        /// <summary>
        /// Name of the metadata element.
        /// </summary>
        private const string MetadataElementName = "metadata";

        /// <summary>
        /// Get or set the reference of the service record.
        /// </summary>
        [ConfigurationProperty(ServiceRefAttributeName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string ServiceRef
        {
            get { return (string)base[ServiceRefAttributeName]; }
            set { base[ServiceRefAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the metadata of the service record for this account.
        /// </summary>
        [ConfigurationProperty(MetadataElementName, IsRequired = false)]
        public MetadataElement Metadata
        {
            get { return base[MetadataElementName] as MetadataElement; }
            set { base[MetadataElementName] = value; }
        }
    }
}
