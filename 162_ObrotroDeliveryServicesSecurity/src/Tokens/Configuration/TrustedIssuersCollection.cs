namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    using Tokens.Configuration.Abstractions;
    using Tokens.Configuration.Interfaces;

    /// <summary>
    /// The trusted issuers collection XML section.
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
    [ConfigurationCollection(typeof(TrustedIssuerElement))]
    public class TrustedIssuersCollection : ConfigurationElementCollection<string, TrustedIssuerElement>
    {
        #region Constants and Fields

        /// <summary>
        /// The DecipherIdProperty string
        /// </summary>
        private const string DecipherPropertyName = "decipherId";

        /// <summary>
        /// The trusted issuers settings interface.
        /// </summary>
        private ITrustedIssuersSettings trustedIssuersSettings;
        #endregion

        #region Public Properties

        /// <summary>
        /// The DecipherId attribute.
        /// </summary>
        [ConfigurationProperty(DecipherPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string DecipherId
        {
            get
            {
                // Without the attribute this returns "_", and that value is copied into the
                // settings built below.
                return this[DecipherPropertyName] as string;
            }

            set
            {
                this[DecipherPropertyName] = value;
            }
        }

        /// <summary>
        /// Gets the trusted issuers settings.
        /// <remarks>
        /// Build the trusted issuers settings if it is not initialized.
        /// </remarks>
        /// </summary>
        public ITrustedIssuersSettings TrustedIssuersSettings
        {
            get
            {
                // The settings are built once and cached, so elements added to or removed from
                // this collection after the first read are left out.
                if (this.trustedIssuersSettings == null)
                {
                    this.BuildTrustedIssuersSettings();
                }

                return this.trustedIssuersSettings;
            }
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// Builds the trusted issuer settings for us.
        /// </summary>
        private void BuildTrustedIssuersSettings()
        {
            /////
            ///// initialize
            /////
            this.trustedIssuersSettings = new TrustedIssuersSettingsBase { DecipherId = this.DecipherId };

            /////
            ///// add the trust issuer settings (i.e. to pass down)
            /////
            foreach (TrustedIssuerElement element in this)
            {
                // Each element hands over its own cached settings object, so the element and this
                // list share the same instance.
                this.trustedIssuersSettings.Add(element.TrustedIssuerSettings);
            }
        }
        #endregion
    }
}
