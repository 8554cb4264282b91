/*
 * Root configuration section for the token manager. Its only content is the required tokenServices
 * collection, which TokenManagerSettingsConfigurationParser reads.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System.Configuration;

    /// <summary>
    /// The token manager section: &lt;tokenManager&gt;&lt;tokenServices&gt;&lt;add id="..."&gt;...&lt;/add&gt;&lt;/tokenServices&gt;&lt;/tokenManager&gt;.
    /// </summary>
    public class TokenManagerSection : ConfigurationSection
    {
        private const string TokenServicesCollectionName = "tokenServices";

        /// <summary>
        /// Because the property is required, a section without a tokenServices element fails when
        /// the configuration system loads it.
        /// </summary>
        [ConfigurationProperty(TokenServicesCollectionName, IsRequired = true)]
        public TokenServicesCollection TokenServices
        {
            get { return this[TokenServicesCollectionName] as TokenServicesCollection; }
        }
    }
}
