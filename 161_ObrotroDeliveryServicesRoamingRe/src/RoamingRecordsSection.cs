using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the roaming records section (obrotro.deliveryservices/roamingRecords): the
    /// gateways, beacons, service records and accounts offered to roaming clients.
    /// </summary>
    public class RoamingRecordsSection : ConfigurationSection
    {
        /// <summary>
        /// Name of the gateways element.
        /// </summary>
        private const string GatewaysElementName = "gateways";

        /// <summary>
        /// Name of the beacons element.
        /// </summary>
        private const string BeaconsElementName = "beacons";

        /// <summary>
        /// Name of the service records element.
        /// </summary>
        private const string ServiceRecordsElementName = "serviceRecords";

        /// <summary>
        /// Name of the accounts element.
        /// </summary>
        private const string AccountsElementName = "accounts";

        /// <summary>
        /// Get or set the gateways.
        /// </summary>
        [ConfigurationProperty(GatewaysElementName, IsRequired = false)]
        public GatewayElementCollection Gateways
        {
            get { return (GatewayElementCollection)base[GatewaysElementName]; }
            set { base[GatewaysElementName] = value; }
        }

        /// <summary>
        /// Get or set the beacons.
        /// </summary>
        [ConfigurationProperty(BeaconsElementName, IsRequired = false)]
        public BeaconsElement Beacons
        {
            get { return (BeaconsElement)base[BeaconsElementName]; }
            set { base[BeaconsElementName] = value; }
        }

        /// <summary>
        /// Get or set the service records.
        /// </summary>
        [ConfigurationProperty(ServiceRecordsElementName, IsRequired = false)]
        public ServiceRecordElementCollection ServiceRecords
        {
            get { return (ServiceRecordElementCollection)base[ServiceRecordsElementName]; }
            set { base[ServiceRecordsElementName] = value; }
        }

        /// <summary>
        /// Get or set the accounts.
        /// </summary>
        [ConfigurationProperty(AccountsElementName, IsRequired = false)]
        public AccountElementCollection Accounts
        {
            get { return (AccountElementCollection)base[AccountsElementName]; }
            set { base[AccountsElementName] = value; }
        }
    }
}
