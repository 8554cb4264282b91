/*
 * Configuration collection of relying party entries that also carries section-wide attributes: the
 * signing certificate id and the default and maximum token lifetimes. RelyingPartiesSettings
 * copies these attributes and every entry into a new RelyingPartiesSettingsBase.
 * TokenServiceFactoryBase later uses the section-wide lifetimes as the fallback for any party
 * lifetime left unset.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    using Tokens.Configuration.Abstractions;
    using Tokens.Configuration.Interfaces;

    /// <summary>
    /// The relying parties of a token service, the certificate that signs their tokens and the
    /// lifetimes they get unless they say otherwise.
    /// </summary>
    [ConfigurationCollection(typeof(RelyingPartyElement))]
    public class RelyingPartiesCollection : ConfigurationElementCollection<string, RelyingPartyElement>
    {
        private const string SigningPropertyName = "signingId";

        private const string DefaultLifetimePropertyName = "defaultLifetime";

        private const string MaxLifetimePropertyName = "maxLifetime";

        /// <summary>
        /// TokenServiceFactoryBase resolves this id through the certificate manager, and it must
        /// name a certificate with a private key.
        /// </summary>
        [ConfigurationProperty(SigningPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string SigningId
        {
            get { return this[SigningPropertyName] as string; }
            set { this[SigningPropertyName] = value; }
        }

        /// <summary>
        /// When the attributes are left out, the defaults are one hour here and one day for
        /// maxLifetime. Values use TimeSpan syntax d.hh:mm:ss, so 1.00:00:00 means twenty-four
        /// hours.
        /// </summary>
        [ConfigurationProperty(DefaultLifetimePropertyName, IsRequired = false, DefaultValue = "01:00:00")]
        public TimeSpan DefaultLifetime
        {
            get { return (TimeSpan)this[DefaultLifetimePropertyName]; }
            set { this[DefaultLifetimePropertyName] = value; }
        }

        [ConfigurationProperty(MaxLifetimePropertyName, IsRequired = false, DefaultValue = "1.00:00:00")]
        public TimeSpan MaxLifetime
        {
            get { return (TimeSpan)this[MaxLifetimePropertyName]; }
            set { this[MaxLifetimePropertyName] = value; }
        }

        /// <summary>
        /// Builds a new settings object on every read, so edits to the result do not flow back into
        /// the configuration. Entries keep the collection's enumeration order.
        /// </summary>
        public IRelyingPartiesSettings RelyingPartiesSettings
        {
            get
            {
                var settings = new RelyingPartiesSettingsBase
                {
                    SigningId = this.SigningId,
                    DefaultLifetime = this.DefaultLifetime,
                    MaxLifetime = this.MaxLifetime
                };

                foreach (RelyingPartyElement element in this)
                {
                    settings.Add(element.RelyingPartySettings);
                }

                return settings;
            }
        }
    }
}
