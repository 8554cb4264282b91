/*
 * Configuration element for one token service. It holds an id, an optional display name and three
 * required child collections: relying parties, trusted issuers and audiences. TokenServiceSettings
 * flattens all of it into a TokenServiceSettingsBase. It parses each audience into an absolute Uri
 * and takes the nested settings from the two collections' own converters. Certificates and
 * lifetimes are checked only later, by TokenServiceFactoryBase.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Properties;

    using Tokens.Configuration.Abstractions;
    using Tokens.Configuration.Interfaces;

    /// <summary>
    /// A token service: &lt;add id="..." displayName="..."&gt; with its relyingParties,
    /// trustedIssuers and audiences.
    /// </summary>
    public class TokenServiceElement : ConfigurationElement
    {
        private const string IdentityPropertyName = "id";

        private const string DisplayNamePropertyName = "displayName";

        private const string RelyingPartiesPropertyName = "relyingParties";

        private const string TrustedIssuersPropertyName = "trustedIssuers";

        private const string AudiencesPropertyName = "audiences";

        /// <summary>
        /// Key of the element. TokenManagerFactoryBase also refuses two services with the same id.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(IdentityPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Id
        {
            get { return this[IdentityPropertyName] as string; }
            set { this[IdentityPropertyName] = value; }
        }

        /// <summary>
        /// Optional, and passed on as read.
        /// </summary>
        [ConfigurationProperty(DisplayNamePropertyName, IsRequired = false)]
        public string DisplayName
        {
            get { return this[DisplayNamePropertyName] as string; }
            set { this[DisplayNamePropertyName] = value; }
        }

        [ConfigurationProperty(RelyingPartiesPropertyName, IsRequired = true)]
        public RelyingPartiesCollection RelyingParties
        {
            get { return this[RelyingPartiesPropertyName] as RelyingPartiesCollection; }
        }

        [ConfigurationProperty(TrustedIssuersPropertyName, IsRequired = true)]
        public TrustedIssuersCollection TrustedIssuers
        {
            get { return this[TrustedIssuersPropertyName] as TrustedIssuersCollection; }
        }

        [ConfigurationProperty(AudiencesPropertyName, IsRequired = true)]
        public AudiencesCollection Audiences
        {
            get { return this[AudiencesPropertyName] as AudiencesCollection; }
        }

        public ITokenServiceSettings TokenServiceSettings
        {
            get
            {
                // Audiences are converted before the initializer runs, so a bad audience URL
                // throws before the relying parties or issuers are read.
                var audiences = new List<Uri>();
                foreach (AudienceElement audience in this.Audiences)
                {
                    Uri url;
                    if (!Uri.TryCreate(audience.Url, UriKind.Absolute, out url))
                    {
                        throw new ConfigurationErrorsException(Resources.AudienceMustBeAUriError);
                    }

                    audiences.Add(url);
                }

                // Each read builds new settings objects from the current element values.
                return new TokenServiceSettingsBase
                {
                    Id = this.Id,
                    DisplayName = this.DisplayName,
                    RelyingPartySettings = this.RelyingParties.RelyingPartiesSettings,
                    TrustedIssuerSettings = this.TrustedIssuers.TrustedIssuersSettings,
                    AllowedAudienceSettings = audiences
                };
            }
        }
    }
}
