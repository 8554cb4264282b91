using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces
{
    /// <summary>
    /// The protocols offered by the authentication service, keyed by protocol name, and the token
    /// service that issues the token once a protocol has authenticated the user.
    /// </summary>
    public interface IProtocolChoicesSettings
    {
        string IssuingTokenServiceId { get; }

        IDictionary<string, IProtocolChoiceSettings> ProtocolChoices { get; }
    }
}
