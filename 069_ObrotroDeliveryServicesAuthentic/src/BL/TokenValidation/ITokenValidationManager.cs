using System.Collections.Generic;


namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    /// <summary>
    /// Services are keyed by string; the key is expected to match each service's Id.
    /// </summary>
    public interface ITokenValidationManager
    {
        /// <summary>
        /// The collection of registered Token Validation Services.
        /// </summary>
        IDictionary<string, ITokenValidationService> TokenValidationServices { get; } 
    }
}
