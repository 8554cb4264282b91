/*
 * Plain mutable holder for one token service's settings, filled by TokenServiceElement and read by
 * TokenServiceFactoryBase. It performs no checks of its own.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    public class TokenServiceSettingsBase : ITokenServiceSettings
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public IRelyingPartiesSettings RelyingPartySettings { get; set; }

        public ITrustedIssuersSettings TrustedIssuerSettings { get; set; }

        public IList<Uri> AllowedAudienceSettings { get; set; }
    }
}
