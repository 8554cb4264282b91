/*
 * A plain settable holder for one protocol choice, filled by ProtocolChoiceElement from its
 * enabled flag, relative URL and name-value properties.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices.Settings
{
    /// <summary>
    /// One protocol choice as read from configuration.
    /// </summary>
    public class ProtocolChoiceSettings : IProtocolChoiceSettings
    {
        public bool IsEnabled { get; set; }

        public string RelativeUrl { get; set; }

        public IDictionary<string, string> Properties { get; set; }
    }
}
