/*
 * Declares a settable slot through which a token validation service is handed to a consumer, such
 * as a controller.
 */
using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;

namespace Obrotro.DeliveryServices.Authentication.Services.Controllers.Interfaces
{
    public interface ITokenValidationServiceConsumer
    {
        /// <summary>
        /// The injected token validation service.
        /// </summary>
        ITokenValidationService TokenValidationService { get; set; }
    }
}
