using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Configuration
{
    /// <summary>
    /// Parser class that reads custom configuration sections for Kerberos Authentication
    /// </summary>
    public class KerberosSettingsParser
    {
        /// <summary>
        /// The default configuration section path.
        /// The corresponding configuration section should be in the app config.
        /// </summary>
        public const string DefaultSectionPath = "obrotro.deliveryservices/kerberosAuthentication";

        /// <summary>
        /// Always a non-empty path once construction finishes, because null and empty arguments are
        /// replaced by DefaultSectionPath.
        /// </summary>
        private readonly string sectionPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:KerberosSettingsParser"/> class.
        /// </summary>
        /// <param name="sectionPath"> the section path </param>
        public KerberosSettingsParser(string sectionPath)
        {
            // A null or empty argument falls back to the default section, so a caller never ends
            // up reading a section with no name.
            if (string.IsNullOrEmpty(sectionPath))
            {
                // Default
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:KerberosSettingsParser"/> class.
        /// </summary>
        public KerberosSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Creates the Kerberos settings using the specified configuration section for Kerberos settings
        /// </summary>
        /// <returns>
        /// The loaded Kerberos settings.
        /// </returns>
        public KerberosSettings CreateKerberosSettings()
        {
            // A missing section, or a section registered with another handler type, yields a
            // non-null result instead of an exception.
            if (ConfigurationUtil.GetSection(this.sectionPath) as KerberosSectionHandler is KerberosSectionHandler section)
            {
                return section.KerberosSettings;
            }

            // With no section present, the result carries an empty DomainHint rather than null,
            // matching the attribute's configured default of "".
            var emptySettings = new KerberosSettings();
            emptySettings.DomainHint = string.Empty;
            return emptySettings;
        }
    }
}
