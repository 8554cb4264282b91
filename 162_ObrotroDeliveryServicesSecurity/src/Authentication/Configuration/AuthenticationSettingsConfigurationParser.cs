/*
 * Resolves the authentication settings from application configuration. It looks up an
 * AuthenticationConfigSection at a section path and returns that section's settings, or a shared
 * default with logging off and account errors shown when the section is absent or of another type.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Authentication.Configuration
{
    public class AuthenticationSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/authentication";

        /// <summary>
        /// One shared instance goes to every caller that finds no section, so a change one caller
        /// makes to its properties is seen by all the others.
        /// </summary>
        public static readonly AuthenticationSettings DefaultAuthenticationSettings = new AuthenticationSettings
                                                                                       {
                                                                                           HideAccountErrors = false,
                                                                                           LoggingLevel = AuthenticationSettings.LogLevel.None
                                                                                       };

        private readonly string sectionPath;

        public AuthenticationSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default section path instead of failing.
            if (string.IsNullOrEmpty(sectionPath))
                sectionPath = DefaultSectionPath;

            this.sectionPath = sectionPath;
        }

        public AuthenticationSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        public AuthenticationSettings CreateAuthenticationSettings()
        {
            var authenticationSection = ConfigurationUtil.GetSection(sectionPath) as AuthenticationConfigSection;

            return authenticationSection != null
                       ? authenticationSection.AuthenticationSettings
                       : DefaultAuthenticationSettings;
        }
    }
}
