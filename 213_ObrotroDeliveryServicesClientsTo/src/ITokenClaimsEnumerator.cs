/*
 * Declares the contract for getting a claims principal for a token from a validation service, and
 * for getting that service's challenge.
 */
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public interface ITokenClaimsEnumerator
    {
        Principal GetClaimsPrinciple(string validationServiceUrl, string primaryLogonToken);
        ObneZoChallenge GetValidationServiceChallenge(string validationUrl);
    }
}
