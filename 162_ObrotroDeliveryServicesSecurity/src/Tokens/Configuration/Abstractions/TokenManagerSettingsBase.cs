/*
 * Wraps the list of per-service settings for the token manager.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    public class TokenManagerSettingsBase : ITokenManagerSettings
    {
        public TokenManagerSettingsBase(IList<ITokenServiceSettings> tokenServiceSettings)
        {
            // A null argument becomes an empty list, so TokenServiceSettings is never null. A
            // non-null list is kept by reference, not copied.
            this.TokenServiceSettings = tokenServiceSettings ?? new List<ITokenServiceSettings>();
        }

        public IList<ITokenServiceSettings> TokenServiceSettings { get; private set; }
    }
}
