/*
 * Contract that destroys a token and returns a bool result.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices
{
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public interface IDestroyTokenAction
    {
        bool DestroyToken(IToken token);
    }
}
