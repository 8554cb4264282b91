/*
 * Finds the credential wallet section at a configured path and returns the settings built from it.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration.Factories
{
    /// <summary>
    /// Reads the credential wallet service's settings from its configuration file.
    /// </summary>
    public class CredentialWalletSettingsConfigParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/credentialWallet";

        private readonly string sectionPath;

        public CredentialWalletSettingsConfigParser(string sectionPath)
        {
            // A null or empty path falls back to the default section path, the same one the
            // parameterless constructor uses.
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public CredentialWalletSettingsConfigParser()
            : this(DefaultSectionPath)
        {
        }

        public ICredentialWalletSettings CreateCredentialWalletSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as CredentialWalletSection;
            // A missing section, or a section of another type, raises a
            // ConfigurationErrorsException that names the path and the expected type.
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format("The section {0} of type {1} is missing.", sectionPath, typeof(CredentialWalletSection).FullName));
            }

            return section.CredentialWalletSettings;
        }
    }
}
