namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Configuration object that contains initialization settings for a <see cref="Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client.DelegatedKerberosAuthenticationClientProxy"/> instance.
    /// </summary>
    public class DelegatedKerberosAuthenticationClientSettings
    {
        /// <summary>
        /// Gets the client endpoint.
        /// </summary>
        /// <value>
        /// The client endpoint.
        /// </value>
        public IClientEndpoint Endpoint { get; set; }
    }
}
