using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// The token validation services, keyed by their ids.
    /// </summary>
    public interface ITokenValidationManagerSettings
    {
        IDictionary<string, ITokenValidationServiceSettings> ValidationServices { get; }
    }
}
