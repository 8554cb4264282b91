using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration
{
    /// <summary>
    /// Parser class that reads custom configuration sections for Kerberos Authentication
    /// </summary>
    public class DelegatedKerberosAuthenticationClientSettingsParser
    {
        /// <summary>
        /// The default configuration section path.
        /// </summary>
        private const string DefaultSectionPath = "obrotro.deliveryservices/delegatedKerberosAuthentication";

        /// <summary>
        /// Always a non-empty path once construction finishes, because null and empty arguments are
        /// replaced by DefaultSectionPath.
        /// </summary>
        private readonly string sectionPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DelegatedKerberosAuthenticationClientSettingsParser"/> class.
        /// </summary>
        /// <param name="sectionPath"> the section path </param>
        public DelegatedKerberosAuthenticationClientSettingsParser(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                // Default
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DelegatedKerberosAuthenticationClientSettingsParser"/> class.
        /// </summary>
        public DelegatedKerberosAuthenticationClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Creates the delegated authentication settings using the specified configuration section for Kerberos settings
        /// </summary>
        /// <returns>
        /// The loaded delegated authentication settings.
        /// </returns>
        public DelegatedKerberosAuthenticationClientSettings CreateDelegatedAuthenticationClientSettings()
        {
            // A missing section, or a section of another type, makes this method return null, so
            // callers must check the result before using it.
            if (ConfigurationUtil.GetSection(this.sectionPath) as DelegatedKerberosAuthenticationClientConfigSection is DelegatedKerberosAuthenticationClientConfigSection configSection)
            {
                return configSection.DelegatedKerberosAuthenticationClientSettings;
            }

            // No defaults exist here; unlike KerberosSettingsParser, a delegated client cannot
            // work without a configured endpoint.
            return null;
        }
    }
}
