namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a key element in the TokenManagementModule configuration.
    /// </summary>
    public interface ITokenServiceSettings
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the relying party settings.
        /// </summary>
        IRelyingPartiesSettings RelyingPartySettings { get; }

        /// <summary>
        /// Gets the trusted issuer settings.
        /// </summary>
        ITrustedIssuersSettings TrustedIssuerSettings { get; }

        /// <summary>
        /// Gets the allowed audience settings.
        /// </summary>
        IList<Uri> AllowedAudienceSettings { get; }
    }
}
