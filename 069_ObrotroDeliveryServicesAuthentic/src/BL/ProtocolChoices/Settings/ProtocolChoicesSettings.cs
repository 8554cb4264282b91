using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices.Settings
{
    /// <summary>
    /// The protocol choices settings as read from configuration.
    /// </summary>
    public class ProtocolChoicesSettings : IProtocolChoicesSettings
    {
        public string IssuingTokenServiceId { get; set; }

        public IDictionary<string, IProtocolChoiceSettings> ProtocolChoices { get; set; }
    }
}
