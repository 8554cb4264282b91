/*
 * Configuration collection of token service elements under tokenServices, iterated by
 * TokenManagerSettingsConfigurationParser.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    [ConfigurationCollection(typeof(TokenServiceElement))]
    public class TokenServicesCollection : ConfigurationElementCollection<string, TokenServiceElement>
    {
    }
}
