using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    /// <summary>
    /// Reads the token services settings from the .Net configuration.
    /// </summary>
    public class TokenServicesSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/tokenServices";

        private readonly string sectionPath;

        public TokenServicesSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public TokenServicesSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Returns null when the section is missing or of another type.
        /// </summary>
        public ITokenServicesSettings CreateTokenServicesSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as TokenServicesSection;
            return section == null ? null : section.TokenServicesSettings;
        }
    }
}
