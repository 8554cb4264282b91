/*
 * Finds the credential wallet configuration section by path and turns it into settings. The
 * constructor fixes the path once and falls back to a default path.
 * CreateCredentialWalletClientSettings then looks the section up and returns either the section's
 * cached settings or an empty settings object.
 */
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Factories
{
    /// <summary>
    /// Config parser for credential wallet client settings
    /// </summary>
    public class CredentialWalletClientSettingsConfigParser
    {
        #region private constants
        private const string DefaultSectionPath = "obrotro.deliveryservices/credentialWalletClient";
        #endregion

        #region private fields
        private readonly string sectionPath;
        #endregion

        #region public methods

        public CredentialWalletClientSettingsConfigParser(string sectionPath)
        {
            // Null and empty input both fall back to the default path, so passing "" behaves like
            // the parameterless constructor.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }
        public CredentialWalletClientSettingsConfigParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Get the credential wallet client settings
        /// </summary>
        public ICredentialWalletClientSettings CreateCredentialWalletClientSettings()
        {
            // The as-cast yields null both when no section exists and when the section has a
            // different type.
            var section = (ConfigurationUtil.GetSection(sectionPath) as CredentialWalletClientSection);

            if (section == null)
            {
                // No exception is thrown here, so callers get settings whose Endpoint is null.
                return new CredentialWalletClientSettingsBase();
            }

            return section.CredentialWalletClientSettings;
        }
        #endregion
    }
}
