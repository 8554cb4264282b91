using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// One token validation service as read from configuration.
    /// </summary>
    public class TokenValidationServiceSettings : ITokenValidationServiceSettings
    {
        public string Id { get; set; }

        public string VerifyingTokenServiceId { get; set; }

        public IList<string> AllowedClaimTypes { get; set; }
    }
}
