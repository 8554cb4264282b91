using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Object to map from .NET application configuration to a Client endpoint config object required by Obrotro.DeliveryServices.Wcf.Configuration.Abstractions.ClientProxyFactory
    /// </summary>
    public class DelegatedDirectoryClaimFactoryClientSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "clientEndpoint";
        private const string RequiredPropertiesCollectionName = "requiredProperties";

        /// <summary>
        /// Cached on first use, so later changes to the endpoint or property elements are not
        /// reflected in the returned settings.
        /// </summary>
        private DelegatedDirectoryClaimFactorySettings clientSettings;

        /// <summary>
        /// Gets or sets the client endpoint(required property)
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get
            {
                return (ClientEndpointElement)this[EndpointPropertyName];
            }
            set
            {
                this[EndpointPropertyName] = value;
            }
        }

        /// <summary>
        /// Gets or sets the list of active directory properties to be pulled from the directory service (required)
        /// </summary>
        [ConfigurationProperty(RequiredPropertiesCollectionName, IsRequired = true, IsDefaultCollection = true)]
        [DictionaryAttribute("requiredProperties")]
        public RequiredPropertyCollection RequiredProperties
        {
            get
            {
                return this[RequiredPropertiesCollectionName] as RequiredPropertyCollection;
            }
            set
            {
                this[RequiredPropertiesCollectionName] = value;
            }
        }

        /// <summary>
        /// Gets the DelegatedDirectoryClaimFactorySettings for this client
        /// </summary>
        public DelegatedDirectoryClaimFactorySettings DelegatedClientSettings
        {
            get
            {
                // The required properties are copied into an array at this point, so the settings
                // do not follow later changes to the configuration collection.
                return clientSettings ?? (clientSettings = new DelegatedDirectoryClaimFactorySettings
                {
                    Endpoint = ClientEndpoint.ClientEndpoint,
                    RequiredProperties = RequiredProperties.ToArray()
                });
            }
        }
    }
}
