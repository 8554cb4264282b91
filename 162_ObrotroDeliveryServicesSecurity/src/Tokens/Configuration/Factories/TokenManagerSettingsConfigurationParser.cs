/*
 * Reads the token manager configuration section at a given path, by default
 * obrotro.deliveryservices/tokenManager. Each tokenServices entry is turned into
 * ITokenServiceSettings in collection order, and the list is wrapped in a
 * TokenManagerSettingsBase.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories
{
    using System.Collections.Generic;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Properties;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    /// <summary>
    /// Reads the token services of the token manager section, which must be there.
    /// </summary>
    public class TokenManagerSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/tokenManager";

        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the default path rather than failing.
        /// </summary>
        public TokenManagerSettingsConfigurationParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public TokenManagerSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        public ITokenManagerSettings CreateTokenManagerSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as TokenManagerSection;
            // A missing section and a section of another type both give null here, and both throw
            // with the path in the message.
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.MissingTokenManagerSectionFormat, this.sectionPath));
            }

            var services = new List<ITokenServiceSettings>();
            // Each entry's TokenServiceSettings getter parses its audiences, so a malformed
            // audience URL throws while the section is read.
            foreach (TokenServiceElement element in section.TokenServices)
            {
                services.Add(element.TokenServiceSettings);
            }

            return new TokenManagerSettingsBase(services);
        }
    }
}
