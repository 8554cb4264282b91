using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a service record: a service that accounts offer, with its gateways and beacons.
    /// </summary>
    public class ServiceRecordElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the serviceRef attribute.
        /// </summary>
        private const string ServiceRefAttributeName = "serviceRef";

        /// <summary>
        /// Name of the srName attribute.
        /// </summary>
        private const string NameAttributeName = "srName";

        /// <summary>
        /// Name of the srDescription attribute.
        /// </summary>
        private const string DescriptionAttributeName = "srDescription";

        /// <summary>
        /// Name of the srID attribute.
        /// </summary>
        private const string IDAttributeName = "srID";

        /// <summary>
        /// Name of the srType attribute.
        /// </summary>
        private const string ServiceTypeAttributeName = "srType";

        /// <summary>
        /// Name of the srAddress attribute.
        /// </summary>
        private const string AddressAttributeName = "srAddress";

        /// <summary>
        /// Name of the gateways element.
        /// </summary>
        private const string GatewaysElementName = "gateways";

        /// <summary>
        /// Name of the beacons element.
        /// </summary>
        private const string BeaconsElementName = "beacons";

        /// <summary>
        /// Get or set the reference by which accounts name this service record.
        /// </summary>
        [ConfigurationProperty(ServiceRefAttributeName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string ServiceRef
        {
            get { return (string)base[ServiceRefAttributeName]; }
            set { base[ServiceRefAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the name of the service.
        /// </summary>
        [ConfigurationProperty(NameAttributeName, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            get { return (string)base[NameAttributeName]; }
            set { base[NameAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the description of the service.
        /// </summary>
        [ConfigurationProperty(DescriptionAttributeName, IsRequired = false, DefaultValue = "")]
        public string Description
        {
            get { return (string)base[DescriptionAttributeName]; }
            set { base[DescriptionAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the service record id.
        /// </summary>
        [ConfigurationProperty(IDAttributeName, IsRequired = true, DefaultValue = "_")]
        public string ID
        {
            get { return (string)base[IDAttributeName]; }
            set { base[IDAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the type of the service.
        /// </summary>
        [ConfigurationProperty(ServiceTypeAttributeName, IsRequired = false, DefaultValue = "Store")]
        [EnumValidator(typeof(ServiceType))]
        public ServiceType ServiceType
        {
            get { return (ServiceType)base[ServiceTypeAttributeName]; }
            set { base[ServiceTypeAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the address of the service.
        /// </summary>
        [ConfigurationProperty(AddressAttributeName, IsRequired = true, DefaultValue = "")]
        public string Address
        {
            get { return (string)base[AddressAttributeName]; }
            set { base[AddressAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the references to the gateways through which the service is reached.
        /// </summary>
        [ConfigurationProperty(GatewaysElementName, IsRequired = false)]
        public GatewayRefElementCollection GatewayRefs
        {
            get { return (GatewayRefElementCollection)base[GatewaysElementName]; }
            set { base[GatewaysElementName] = value; }
        }

        /// <summary>
        /// Get or set the beacons of the service.
        /// </summary>
        [ConfigurationProperty(BeaconsElementName, IsRequired = false)]
        public BeaconsElement Beacons
        {
            get { return (BeaconsElement)base[BeaconsElementName]; }
            set { base[BeaconsElementName] = value; }
        }
    }
}
