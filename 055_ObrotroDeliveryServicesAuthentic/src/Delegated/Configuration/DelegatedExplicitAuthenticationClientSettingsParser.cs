using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration
{
    /// <summary>
    /// Coupled to XML config file.  Loads DelegatedExplicitAuthentication Client config element and
    /// returns instance of DelegatedExplicitAuthenticationClientSettings
    /// </summary>
    public class DelegatedExplicitAuthenticationClientSettingsParser
    {
        #region Private Members
        /// <summary>
        /// Used whenever the caller passes null or an empty path.
        /// </summary>
        private const string DefaultSectionPath = "obrotro.deliveryservices/delegatedExplicitAuthentication";
        private readonly string sectionPath;
        #endregion

        #region Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedExplicitAuthenticationClientSettingsParser"/> class.
        /// </summary>
        /// <param name="sectionPath">The section path.</param>
        public DelegatedExplicitAuthenticationClientSettingsParser(string sectionPath)
        {
            // An empty path falls back to the default instead of failing.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            
            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DelegatedExplicitAuthenticationClientSettingsParser"/> class that will use the default
        /// "obrotro.deliveryservices/delegatedExplicitAuthentication" path to find configuration settings.
        /// </summary>
        public DelegatedExplicitAuthenticationClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        #endregion

        public DelegatedExplicitAuthenticationClientSettings CreateDelegatedAuthenticationClientSettings()
        {
            // The "as" cast yields null both when the section is absent and when it is registered
            // with a different type.
            DelegatedExplicitAuthenticationClientConfigSection settingConfigSection = ConfigurationUtil.GetSection(sectionPath) as DelegatedExplicitAuthenticationClientConfigSection;

            // Callers get null rather than an exception when no matching section exists, and must
            // check for it.
            return settingConfigSection == null ? null :
                settingConfigSection.DelegatedExplicitAuthenticationClientSettings;
        }
    }
}
