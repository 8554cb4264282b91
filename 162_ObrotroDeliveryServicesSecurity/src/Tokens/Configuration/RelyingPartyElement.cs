/*
 * Configuration element for one relying party: its id, the id of the certificate that enciphers
 * its tokens, and optional default and maximum lifetimes. RelyingPartySettings copies these into a
 * RelyingPartySettingsBase. An omitted lifetime keeps the negative Unset value, which
 * TokenServiceFactoryBase replaces with the collection-wide lifetime.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;

    using Tokens.Configuration.Abstractions;
    using Tokens.Configuration.Interfaces;

    /// <summary>
    /// A relying party: &lt;add id="..." encipherId="..." defaultLifetime="..." maxLifetime="..." /&gt;;
    /// a lifetime left out is the relying parties' one.
    /// </summary>
    public class RelyingPartyElement : ConfigurationElement
    {
        private const string IdentityPropertyName = "id";

        private const string EncipherPropertyName = "encipherId";

        private const string DefaultLifetimePropertyName = "defaultLifetime";

        private const string MaxLifetimePropertyName = "maxLifetime";

        /// <summary>
        /// Minus one minute. Any negative value means "not set", because the factory falls back
        /// only when a lifetime is below zero. For example, defaultLifetime="00:30:00" gives thirty
        /// minutes, leaving it out gives the collection's value, and any explicit negative value
        /// acts the same as leaving it out.
        /// </summary>
        private const string Unset = "-00:01:00";

        [PathNameProperty]
        [ConfigurationProperty(IdentityPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Id
        {
            get { return this[IdentityPropertyName] as string; }
            set { this[IdentityPropertyName] = value; }
        }

        /// <summary>
        /// Must name a certificate in the certificate manager that has a public key, since it
        /// enciphers this party's tokens.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(EncipherPropertyName, IsRequired = true, DefaultValue = "_")]
        public string EncipherId
        {
            get { return this[EncipherPropertyName] as string; }
            set { this[EncipherPropertyName] = value; }
        }

        [ConfigurationProperty(DefaultLifetimePropertyName, IsRequired = false, DefaultValue = Unset)]
        public TimeSpan DefaultLifetime
        {
            get { return (TimeSpan)this[DefaultLifetimePropertyName]; }
            set { this[DefaultLifetimePropertyName] = value; }
        }

        [ConfigurationProperty(MaxLifetimePropertyName, IsRequired = false, DefaultValue = Unset)]
        public TimeSpan MaxLifetime
        {
            get { return (TimeSpan)this[MaxLifetimePropertyName]; }
            set { this[MaxLifetimePropertyName] = value; }
        }

        /// <summary>
        /// Returns a fresh copy on each read. Lifetimes are passed on as read, so Unset values
        /// survive until the factory resolves them.
        /// </summary>
        public IRelyingPartySettings RelyingPartySettings
        {
            get
            {
                return new RelyingPartySettingsBase
                {
                    Id = this.Id,
                    EncipherId = this.EncipherId,
                    DefaultLifetime = this.DefaultLifetime,
                    MaxLifetime = this.MaxLifetime
                };
            }
        }
    }
}
