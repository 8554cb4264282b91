namespace Obrotro.DeliveryServices.ServiceRecords.Configuration
{
    using System.Configuration;

    /// <summary>Settings for the discovery file.</summary>
    public class DiscoverySection : ConfigurationSection
    {
        #region Constants and Fields

        // ReSharper disable InconsistentNaming
        /// <summary>The server record url attribute name.</summary>
        private const string ServiceRecordAttributeName = "serviceRecord";

        /// <summary>The store endpoint attribute name.</summary>
        private const string StoreEndpointAttributeName = "storeendpoint";

        /// <summary>The storefront authentication endpoint attribute name.</summary>
        private const string AuthEndpointAttributeName = "authendpoint";

        // ReSharper restore InconsistentNaming
        #endregion

        #region Properties

        /// <summary>Gets or sets the service record url.</summary>
        [ConfigurationProperty(ServiceRecordAttributeName, IsRequired = true, DefaultValue = "")]
        public string ServiceRecord {
            // The "as string" cast returns null rather than throwing if the stored value is not a
            // string.
            get { return this[ServiceRecordAttributeName] as string; }
            set { this[ServiceRecordAttributeName] = value; }
        }

        /// <summary>Gets or sets the store end point.</summary>
        [ConfigurationProperty(StoreEndpointAttributeName, IsRequired = true, DefaultValue = "")]
        public string StoreEndpoint {
            // IsRequired makes loading fail when the attribute is missing; the empty DefaultValue
            // only applies to an instance built in code.
            get { return this[StoreEndpointAttributeName] as string; }
            set { this[StoreEndpointAttributeName] = value; }
        }

        /// <summary>Gets or sets the storefront authentication endpoint.</summary>
        [ConfigurationProperty(AuthEndpointAttributeName, IsRequired = true, DefaultValue = "")]
        public string AuthEndpoint {
            // Holds the authentication endpoint written to AuthEnd-point, separate from the store
            // endpoint.
            get { return this[AuthEndpointAttributeName] as string; }
            set { this[AuthEndpointAttributeName] = value; }
        }

        #endregion
    }
}
