namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;

    using Tokens.Configuration.Abstractions;
    using Tokens.Configuration.Interfaces;

    /// <summary>
    /// The trusted issuer XML element.
    /// </summary>
    /// <remarks>
    /// This element MAINTAINS it's default constructor to
    /// maintain serialization between versions. There are some default
    /// properties, but they CANNOT be set as validation or other functions
    /// are called anyway which do not understand the '_' default, and throw
    /// errors.
    /// 
    /// Instead the defaults as a simple document can be found in the Credential Wallet's Configuration folder.
    /// </remarks>
    public class TrustedIssuerElement : ConfigurationElement
    {
        #region Constants and Fields

        /// <summary>
        ///  The URISchemeHttp string.
        /// </summary>
        private const string UriSchemeHttp = "http";

        /// <summary>
        ///  The URISchemeHttps string.
        /// </summary>
        private const string UriSchemeHttps = "https";

        /// <summary>
        ///  The IdProperty string.
        /// </summary>
        private const string IdentityPropertyName = "id";

        /// <summary>
        ///  The LocationProperty string.
        /// </summary>
        private const string LocationPropertyName = "location";

        /// <summary>
        ///  The VerifyIdProperty
        /// </summary>
        private const string VerifyPropertyName = "verifyId";

        /// <summary>
        /// The trusted issuer settings interface.
        /// </summary>
        private ITrustedIssuerSettings trustedIssuerSettings;
        #endregion

        #region Public Properties

        /// <summary>
        /// The IdProperty attribute.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(IdentityPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Id
        {
            get
            {
                // The "as" cast yields null rather than throwing if the stored value is not a
                // string.
                return this[IdentityPropertyName] as string;
            }

            set
            {
                this[IdentityPropertyName] = value;
            }
        }

        /// <summary>
        /// The LocationProperty attribute.
        /// </summary>
        [UriValidator(new[] { UriSchemeHttp, UriSchemeHttps }, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
        [ConfigurationProperty(LocationPropertyName, IsRequired = true, DefaultValue = "http://localhost")]
        public string Location
        {
            get
            {
                return this[LocationPropertyName] as string;
            }

            set
            {
                this[LocationPropertyName] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Verify certificate's Id.
        /// </summary>
        [ConfigurationProperty(VerifyPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string VerifyId
        {
            get
            {
                // An element without a verifyId still carries "_" here, so a check for null alone
                // will not catch a missing value.
                return this[VerifyPropertyName] as string;
            }

            set
            {
                this[VerifyPropertyName] = value;
            }
        }

        /// <summary>
        /// Gets the Trusted Issuer settings.
        /// </summary>
        public ITrustedIssuerSettings TrustedIssuerSettings
        {
            get
            {
                // The first read fixes the settings, so later changes to Id, Location or VerifyId
                // on this element are not seen by callers of this property.
                if (this.trustedIssuerSettings == null)
                {
                    // This copies the three values as strings at that moment; a property still at
                    // its "_" default is passed down as "_", not as null.
                    this.trustedIssuerSettings = new TrustedIssuerSettingsBase
                    {
                        Id = this.Id,
                        Location = this.Location,
                        VerifyId = this.VerifyId
                    };
                }

                return this.trustedIssuerSettings;
            }
        }
        #endregion
    }
}
