using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// The token validation settings as read from configuration.
    /// </summary>
    public class TokenValidationManagerSettings : ITokenValidationManagerSettings
    {
        public IDictionary<string, ITokenValidationServiceSettings> ValidationServices { get; set; }
    }
}
