/*
 * Lets request-token filters store the token and read the issuing service that verifies it.
 */
namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    
    public interface IRequestTokenConsumer
    {
        RequestToken RequestToken { get; set; }

        ITokenService TokenIssuingService { get; set; }
    }
}
