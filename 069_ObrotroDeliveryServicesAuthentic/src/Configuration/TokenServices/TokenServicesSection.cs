/*
 * Maps the tokenServices section's single required tokenServiceId attribute. Each read of
 * TokenServicesSettings wraps it in a new TokenServicesSettings object, which is what
 * TokenServicesSettingsParser returns.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    /// <summary>
    /// &lt;tokenServices tokenServiceId="..." /&gt;
    /// </summary>
    public class TokenServicesSection : ConfigurationSection
    {
        private const string TokenServiceIdPropertyName = "tokenServiceId";

        [ConfigurationProperty(TokenServiceIdPropertyName, IsRequired = true)]
        public string TokenServiceId
        {
            get { return this[TokenServiceIdPropertyName] as string; }
            set { this[TokenServiceIdPropertyName] = value; }
        }

        public ITokenServicesSettings TokenServicesSettings
        {
            get { return new TokenServicesSettings { TokenServiceId = TokenServiceId }; }
        }
    }
}
