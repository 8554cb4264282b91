/*
 * Contract that builds protocol choices for a token request and reports which protocols are
 * enabled. ProtocolEnabledAttribute resolves it through the service locator and calls
 * IsProtocolEnabled.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces
{
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public interface IProtocolChoicesManager
    {
        RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request);

        bool IsProtocolEnabled(string protocol);

        ITokenService IssuingTokenService { get; }

        bool AnyProtocolsEnabled();
    }
}
