/*
 * Reads three optional attributes for certificate sign-in, all read-only: two switches that
 * default to off and a PIN timeout.
 */
using System;
using System.Configuration;

namespace Obrotro.DesktopAppliance.Config
{
    /// <summary>
    /// Sign-in with a smart card certificate, and the appliance's own smart card single sign-on.
    /// </summary>
    public class CertificateElement : ConfigurationElement
    {
        private const string EnabledAttribute = "enabled";
        private const string UseEmbeddedSmartcardSsoAttribute = "useEmbeddedSmartcardSso";
        private const string EmbeddedSmartcardSsoPinTimeoutAttribute = "embeddedSmartcardSsoPinTimeout";

        /// <summary>
        /// Both switches default to false, so a certificate element written with no attributes
        /// leaves both values off.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = false, DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)base[EnabledAttribute]; }
        }

        [ConfigurationProperty(UseEmbeddedSmartcardSsoAttribute, IsRequired = false, DefaultValue = false)]
        public bool UseEmbeddedSmartcardSso
        {
            get { return (bool)base[UseEmbeddedSmartcardSsoAttribute]; }
        }

        /// <summary>
        /// The default string converts to a TimeSpan of twenty seconds. No validator is attached,
        /// so any value the TimeSpan converter accepts will load.
        /// </summary>
        [ConfigurationProperty(EmbeddedSmartcardSsoPinTimeoutAttribute, IsRequired = false, DefaultValue = "00:00:20")]
        public TimeSpan EmbeddedSmartcardSsoPinTimeout
        {
            get { return (TimeSpan)base[EmbeddedSmartcardSsoPinTimeoutAttribute]; }
        }
    }
}
