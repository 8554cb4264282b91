using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// Reads the token validation settings from the .Net configuration.
    /// </summary>
    public class TokenValidationManagerSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/tokenValidation";

        private readonly string sectionPath;

        public TokenValidationManagerSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public TokenValidationManagerSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Returns null when the section is missing or of another type.
        /// </summary>
        public ITokenValidationManagerSettings CreateTokenValidationManagerSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as TokenValidationSection;
            return section == null ? null : section.TokenValidationManagerSettings;
        }
    }
}
