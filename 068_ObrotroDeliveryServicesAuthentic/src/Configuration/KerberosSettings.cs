namespace Obrotro.DeliveryServices.Authentication.Kerberos.Configuration
{
    /// <summary>
    /// Represents a basic configuration for Kerberos.
    /// </summary>
    public class KerberosSettings
    {
        /// <summary>
        /// Gets or sets the domain hint for the Kerberos settings.
        /// </summary>
        /// <value>
        /// The domain hint.
        /// </value>
        public string DomainHint { get; set; }
    }
}
