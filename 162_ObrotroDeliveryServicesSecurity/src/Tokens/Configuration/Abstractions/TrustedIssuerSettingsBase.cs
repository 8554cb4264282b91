namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    /// <summary>
    /// The settings of one trusted token issuer.
    /// </summary>
    public class TrustedIssuerSettingsBase : ITrustedIssuerSettings
    {
        public string Id { get; set; }

        public string Location { get; set; }

        public string VerifyId { get; set; }
    }
}
