namespace Obrotro.DeliveryServices.Authentication.Kerberos.Configuration
{
    using System.Configuration;

    /// <summary>
    /// The custom configuration section for Kerberos settings
    /// </summary>
    public class KerberosSectionHandler : ConfigurationSection
    {
        /// <summary>
        /// The name of the XML attribute for Domain Hint
        /// </summary>
        public const string DomainHintAttribute = "domainHint";

        /// <summary>
        /// Built on first access and reused, so later writes to DomainHint on this section are not
        /// reflected in the cached settings.
        /// </summary>
        private KerberosSettings internalKerberosSettings;

        /// <summary>
        /// Gets or sets the domain hint.
        /// </summary>
        /// <value>
        /// The domain hint.
        /// </value>
        [ConfigurationProperty(DomainHintAttribute, IsRequired = false, DefaultValue = "")]
        public string DomainHint
        {
            // Returns "" when the attribute is absent, because the property declares that default
            // value.
            get { return (string)this[DomainHintAttribute]; }
            set { this[DomainHintAttribute] = value; }
        }

        /// <summary>
        /// Gets the Kerberos settings.
        /// </summary>
        /// <value>
        /// The Kerberos settings.
        /// </value>
        public KerberosSettings KerberosSettings => this.internalKerberosSettings ?? (this.internalKerberosSettings =
                                                        new KerberosSettings
                                                            {
                                                                DomainHint = this.DomainHint
                                                            });
    }
}
