namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// Configuration object that contains initialization settings for a <see cref="Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client.DelegatedKerberosAuthenticationClientProxy"/> instance.
    /// </summary>
    public class DelegatedKerberosAuthenticationClientConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Cache of client settings
        /// </summary>
        private DelegatedKerberosAuthenticationClientSettings clientSettings;

        /// <summary>
        ///  The client endpoint property name.
        /// </summary>
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// Gets an object that represents a section within a configuration file.
        /// </summary>
        /// <value>
        /// The authentication service credentials.
        /// </value>
        [ConfigurationProperty("clientEndpoint", IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            // A required element, so configuration loading fails if clientEndpoint is absent.
            get { return (ClientEndpointElement)this["clientEndpoint"]; }
            set { this["clientEndpoint"] = value; }
        }

        /// <summary>
        /// Gets a <see cref="DelegatedKerberosAuthenticationClientSettings"/> generated from this configuration section
        /// </summary>
        public DelegatedKerberosAuthenticationClientSettings DelegatedKerberosAuthenticationClientSettings => this.clientSettings ?? (this.clientSettings = new DelegatedKerberosAuthenticationClientSettings { Endpoint = this.ClientEndpoint.ClientEndpoint });
    }
}
