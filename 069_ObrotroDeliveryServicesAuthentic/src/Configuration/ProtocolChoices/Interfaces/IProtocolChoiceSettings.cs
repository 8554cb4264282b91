using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces
{
    /// <summary>
    /// One protocol choice: whether it is enabled, its location relative to the application, and
    /// its further properties (such as the name of its request filter).
    /// </summary>
    public interface IProtocolChoiceSettings
    {
        bool IsEnabled { get; }

        string RelativeUrl { get; }

        IDictionary<string, string> Properties { get; }
    }
}
