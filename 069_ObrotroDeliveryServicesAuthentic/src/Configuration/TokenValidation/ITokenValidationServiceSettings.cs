using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// One token validation service: its id, the token service that verifies the tokens it is
    /// given, and the claim types it hands back (all when none are listed).
    /// </summary>
    public interface ITokenValidationServiceSettings
    {
        string Id { get; }

        string VerifyingTokenServiceId { get; }

        IList<string> AllowedClaimTypes { get; }
    }
}
