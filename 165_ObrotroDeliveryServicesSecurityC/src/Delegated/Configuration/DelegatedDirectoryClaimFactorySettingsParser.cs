using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    /// <summary>
    /// Class used to parse client configuration from a .Net configuration file and return an instance of a client configuration object
    /// </summary>
    public class DelegatedDirectoryClaimFactorySettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/delegatedDirectoryClaimFactory";

        private readonly string sectionPath;

        /// <summary>Initialise a new instance of the <see cref="DelegatedDirectoryClaimFactorySettingsParser"/> class with a specific configuration path</summary>
        /// <param name="sectionPath">Path to the root of the settings in .net configuration</param>
        public DelegatedDirectoryClaimFactorySettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default section path rather than failing.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        /// <summary>Initialise a new instance of the <see cref="DelegatedDirectoryClaimFactorySettingsParser"/> class</summary>
        public DelegatedDirectoryClaimFactorySettingsParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Create client settings using the values in .Net configuration file
        /// </summary>
        /// <returns>DelegatedDirectoryClaimFactorySettings or null</returns>
        public DelegatedDirectoryClaimFactorySettings CreateClientSettings()
        {
            // Returns null when the section is missing or has another type, which makes the client
            // constructor throw if this result is passed straight to it.
            return ConfigurationUtil.GetSection(this.sectionPath) is DelegatedDirectoryClaimFactoryClientSection section ? section.DelegatedClientSettings : null;
        }
    }
}
